/*
 * Builds a row label that prefixes the translation text with a flag, chosen from the translation
 * language and the device's current region.
 */
using System.Drawing;
using Color = System.Drawing.Color;
using System.Drawing;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MvvmCross.Navigation;

namespace TorriVo.Core.ViewModels
{
	public class TranslationCellViewModel : MvxViewModel
	{
		public Theme Theme { get; }
		public string Label { get; }

		public TranslationCellViewModel(State state, Theme theme, string label)
		{
			Theme = theme;

			var flag = "🌐";
			var language = state.TranslationLanguage;
			var country = System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName;

			// Example: English with a region other than Country.Us gets the British flag, while
			// German outside Country.De, or any other language, keeps the globe.
			if (language == Lang.De && country == Country.De)
				flag = "🇩🇪";
			else if (language == Lang.Ru && country == Country.Ru)
				flag = "🇷🇺";
			else if (language == Lang.En && country == Country.Us)
				flag = "🇺🇸";
			else if (language == Lang.En)
				flag = "🇬🇧";

			Label = flag + " " + label;
		}
	}
}
