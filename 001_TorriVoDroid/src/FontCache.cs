/*
 * Loads font typefaces from the app's bundled assets on first use and caches each in a static
 * field, so later reads reuse the loaded typeface instead of reading the asset again. All four
 * properties follow the same pattern and read the assets through the application context, so that
 * context must be available on first access.
 */
using Android.Content;
using Android.Graphics;

namespace TorriVo.Droid
{
    public static class FontCache
    {
        static Typeface _regular;
        static Typeface _bold;
        static Typeface _heavy;
        static Typeface _hint;

        public static Typeface Regular
        {
            get
            {
                // A null field means the font has not been loaded yet; once set, it is kept for
                // the life of the process.
                if (_regular == null)
                {
                    _regular = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "Fonts/Lato-Regular.ttf");
                }
                return _regular;
            }
        }

        public static Typeface Bold
        {
            get
            {
                if (_bold == null)
                {
                    _bold = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "Fonts/Lato-Bold.ttf");
                }
                return _bold;
            }
        }

        public static Typeface Heavy
        {
            get
            {
                if (_heavy == null)
                {
                    _heavy = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "Fonts/Lato-Heavy.ttf");
                }
                return _heavy;
            }
        }

        public static Typeface Hint
        {
            get
            {
                if (_hint == null)
                {
                    // Hint loads a Roboto file, while the other three properties load Lato files.
                    _hint = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "Fonts/Roboto-Regular.ttf");
                }
                return _hint;
            }
        }
    }
}
