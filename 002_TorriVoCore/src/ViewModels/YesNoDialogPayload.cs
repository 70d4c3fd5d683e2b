/*
 * Texts for a two-button yes/no dialog plus a callback taking a bool.
 */
using System;

namespace TorriVo.Core.ViewModels
{
	public class YesNoDialogPayload
	{
		public string Title { get; set; }
		public string Description { get; set; }
		public string YesBtnTitle { get; set; }
		public string NoBtnTitle { get; set; }
		public Action<bool> Callback { get; set; }
	}
}
