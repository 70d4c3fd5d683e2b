/*
 * Base for tab pages: the id is fixed at construction, while the display name is looked up by
 * Tools.GetText with this instance and the key "tab.name" on every read.
 */
using System.Drawing;
using Color = System.Drawing.Color;
using System.Drawing;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MvvmCross.Navigation;

namespace TorriVo.Core.ViewModels
{
	/// <summary>
	/// Base class for tab view models
	/// </summary>
	public class TabViewModel : ThemedViewModel
	{
		public string TabName => Tools.GetText(this, "tab.name");
		public string TabId { get; }

		public TabViewModel(string tabId, Theme theme)
			: base(theme)
		{
			TabId = tabId;
		}
	}
}
