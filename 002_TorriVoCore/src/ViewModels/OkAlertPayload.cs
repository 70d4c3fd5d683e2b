/*
 * Texts and an action describing a one-button alert.
 */
using System;

namespace TorriVo.Core.ViewModels
{
	public class OkAlertPayload
	{
		public string Title { get; set; }
		public string Description { get; set; }
		public string OkBtnTitle { get; set; }
		public Action Callback { get; set; }
	}
}
