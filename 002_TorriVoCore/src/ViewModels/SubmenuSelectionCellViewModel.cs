/*
 * An action cell that also shows a current option text. The text is read through the supplied
 * delegate on every access, and nothing here raises a change when it changes.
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
	public class SubmenuSelectionCellViewModel : ActionCellViewModel
	{
		private readonly Func<string> _optionGetter;

		public string SelectedOption => _optionGetter();

		public SubmenuSelectionCellViewModel(string label, Action action, Func<string> optionGetter)
			: base(label, action)
		{
			_optionGetter = optionGetter;
		}
	}
}
