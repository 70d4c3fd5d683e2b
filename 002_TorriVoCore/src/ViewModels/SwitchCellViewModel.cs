/*
 * A toggle row bound to outside state through getter and setter delegates. IsOn raises no change
 * itself, while InputEnabled, which starts true, notifies through SetProperty.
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
	public class SwitchCellViewModel : MvxViewModel
	{
		private readonly Func<bool> _getter;
		private readonly Action<bool> _setter;
		private bool _inputEnabled;

		public Theme Theme { get; }
		public string Label { get; }

		public bool IsOn
		{
			get { return _getter(); }
			set { _setter(value); }
		}

		public bool InputEnabled
		{
			get { return _inputEnabled; }
			set { SetProperty(ref _inputEnabled, value); }
		}

		public SwitchCellViewModel(Theme theme, string label, Func<bool> getter, Action<bool> setter)
		{
			Theme = theme;
			Label = label;
			_getter = getter;
			_setter = setter;
			// Set on the field, so construction raises no change notification.
			_inputEnabled = true;
		}
	}
}
