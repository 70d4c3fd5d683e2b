/*
 * Exposes one selectable option whose state lives outside this class: reads go to the getter
 * delegate, and selecting calls the setter delegate.
 */
using System;
using System.Drawing;
using Color = System.Drawing.Color;
using System.Drawing;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MvvmCross.Navigation;

namespace TorriVo.Core.ViewModels
{
	public class SingleSelectionCellViewModel : MvxViewModel
	{
		private readonly Func<bool> _getter;
		private readonly Action _setter;

		public Theme Theme { get; }
		public string Label { get; }

		public bool IsSelected
		{
			get { return _getter(); }
			// Assigning false calls no setter but still raises a change, so the view reads the
			// getter again and shows the real state.
			set
			{
			    if(value) _setter();
				RefreshSelection();
			}
		}

		public SingleSelectionCellViewModel(Theme theme, string label, Func<bool> getter, Action setter)
		{
			Theme = theme;
			Label = label;
			_getter = getter;
			_setter = setter;
		}

		public void RefreshSelection()
		{
			RaisePropertyChanged(() => IsSelected);
		}
	}
}
