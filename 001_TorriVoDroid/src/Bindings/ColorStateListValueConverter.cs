/*
 * Lets MvvmCross bindings turn a System.Drawing color into an Android ColorStateList, for view
 * properties that take a tint list rather than a single color.
 */
using MvvmCross.Converters;
using System;
using System.Globalization;
using Color = System.Drawing.Color;
using MvvmCross;
using Android.Content.Res;
using Android.Runtime;
using MvvmCross.Plugin.Color.Platforms.Android;
using static TorriVo.Droid.ExtensionsDroid;
using Android.Animation;

namespace TorriVo.Droid.Bindings
{
	[Preserve(AllMembers = true)]
	public class ColorStateListValueConverter : MvxValueConverter<Color, ColorStateList>
	{
		protected override ColorStateList Convert(Color value, Type targetType, object parameter, CultureInfo culture) =>
			ColorStateList.ValueOf(value.ToNativeColor());
	}
}
