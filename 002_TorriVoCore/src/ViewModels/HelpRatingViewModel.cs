/*
 * Supplies localized strings for a rating help screen, each fetched by Tools.GetText with this
 * view model and a key.
 */
using System.Collections.Generic;

namespace TorriVo.Core.ViewModels
{
    public class HelpRatingViewModel : ThemedViewModel
    {
        public string ScreenTitle => Tools.GetText(this, "title");
        public string Text => Tools.GetText(this, "text");

        /// <summary>
        /// A new list is built on every read, with labels ordered from health7 down to health0.
        /// </summary>
        public List<string> Intervals => new List<string>
        {
            Tools.GetText(this, "health7"),
            Tools.GetText(this, "health6"),
            Tools.GetText(this, "health5"),
            Tools.GetText(this, "health4"),
            Tools.GetText(this, "health3"),
            Tools.GetText(this, "health2"),
            Tools.GetText(this, "health1"),
            Tools.GetText(this, "health0"),
        };

        public HelpRatingViewModel(Theme theme) : base(theme)
        {
        }
    }
}
