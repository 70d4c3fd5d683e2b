/*
 * Two abstract bases that hold a Theme fixed at construction; the generic one is for view models
 * that receive a navigation parameter through MvvmCross's MvxViewModel<TParameter>.
 */
using System.Drawing;
using Color = System.Drawing.Color;
using System.Drawing;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MvvmCross.Navigation;

namespace TorriVo.Core.ViewModels
{
	public abstract class ThemedViewModel<TParameter> : MvxViewModel<TParameter>, IThemedViewModel
	{
		public Theme Theme { get; }

		public ThemedViewModel(Theme theme)
		{
			Theme = theme;
		}
	}

	public abstract class ThemedViewModel : MvxViewModel, IThemedViewModel
	{
		public Theme Theme { get; }

		public ThemedViewModel(Theme theme)
		{
			Theme = theme;
		}
	}
}
