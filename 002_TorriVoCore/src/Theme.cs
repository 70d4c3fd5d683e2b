/*
 * Holds the app's colour palette and font names as a bindable view model and switches the palette
 * between a light and a dark set. The user's choice of Auto, Light or Dark is kept in
 * Xamarin.Essentials Preferences. Style resolves that choice to Light or Dark, asking a platform
 * delegate when the choice is Auto. Colours change only through ApplyStyle, which runs from the
 * StyleSetting setter, from SetDelegate and from the delegate's SystemStyleChanged event. It skips
 * work when the resolved style equals the last one applied and otherwise assigns every colour,
 * then raises StyleChanged. Until one of those three paths runs, every colour keeps the default
 * Color value.
 */
using System;
using Xamarin.Essentials;
using static TorriVo.Core.EnumExtensions;
using Color = System.Drawing.Color;
using MvvmCross.ViewModels;

namespace TorriVo.Core
{
    public class Theme : MvxViewModel
    {
        #region Properties

        /// <summary>
        /// Platform source of the system's light or dark style. It is null until SetDelegate runs,
        /// and while it is null an Auto setting resolves to Light.
        /// </summary>
        private IThemeDelegate _delegate;
        /// <summary>
        /// Style whose colours were last assigned. Null means none yet, so the next ApplyStyle
        /// always assigns. ApplyDarkStyle and ApplyLightStyle set it first thing, and SetDelegate
        /// clears it.
        /// </summary>
        private ThemeStyle? _lastAppliedStyle;

        /// <summary>
        /// Backing fields for the colour properties below. Each is written only through its
        /// property's private setter, so bound views receive change notifications.
        /// </summary>
        private Color _background;
        private Color _coloredBackground;
        private Color _shadow;
        private Color _active;
        private Color _inactive;
        private Color _disabled;
        private Color _textOnActiveBackground;

        /// <summary>
        /// Button colours. The light palette copies them from the Conditional and Future pairs,
        /// while the dark palette gives them separate values.
        /// </summary>
        private Color _negativeBtnBackground;
        private Color _negativeBtnForeground;
        private Color _positiveBtnBackground;
        private Color _positiveBtnForeground;

        /// <summary>
        /// General text colours. Under the dark palette most are white with partial alpha rather
        /// than distinct hues.
        /// </summary>
        private Color _text;
        private Color _irregularText;
        private Color _secondaryText;
        private Color _tertiaryText;
        private Color _translation;
        private Color _hint;
        private Color _line;

        private Color _tableText;
        private Color _footerHeaderBackground;

        private Color _typingIncorrect;
        private Color _typingAccent;
        private Color _typingCorrect;

        private Color _progressText;
        private Color _progressBackground;

        /// <summary>
        /// Mood and tense colours come in pairs: a background such as _present and a matching text
        /// colour such as _presentText. Both palettes assign every pair.
        /// </summary>
        private Color _subjunctive;
        private Color _subjunctiveText;
        private Color _imperative;
        private Color _progressive;
        private Color _progressiveText;
        private Color _imperativeText;
        private Color _present;
        private Color _presentText;
        private Color _preterite;
        private Color _preteriteText;
        private Color _imperfect;
        private Color _imperfectText;
        private Color _past;
        private Color _pastText;
        private Color _future;
        private Color _futureText;
        private Color _conditional;
        private Color _conditionalText;

        #endregion

        #region Events
        //--------------------------------------------------
        // Event: Changed
        public event Action<ThemeStyle> StyleChanged;
        //--------------------------------------------------
        #endregion

        #region Accessors
        //--------------------------------------------------
        // Style
        public ThemeStyle Style
        {
            // Not cached. Each read goes back to Preferences through StyleSetting and, under Auto,
            // to the delegate's current SystemStyle, so two reads can differ if the system style
            // changed in between.
            get
            {
                // Read once so the checks below all compare the same stored value.
                var setting = StyleSetting;

                // By system
                if (setting == ThemeStyleSetting.Auto)
                {
                    // Auto is chosen but no delegate is set yet: this falls through to Light.
                    if (_delegate != null)
                    {
                        // The delegate's answer is returned as it is, so it decides both Light and
                        // Dark under Auto.
                        return _delegate.SystemStyle;
                    }
                }

                // Dark
                if (setting == ThemeStyleSetting.Dark)
                {
                    return ThemeStyle.Dark;
                }

                // encompasses Light and Auto (not found)
                return ThemeStyle.Light;
            }
        }
        //--------------------------------------------------
        // Style Setting
        public ThemeStyleSetting StyleSetting
        {
            // Stored in Preferences as an int, defaulting to Auto. Reordering the enum values
            // would remap the choice users already saved.
            get => (ThemeStyleSetting) Preferences.Get(nameof(StyleSetting), (int) ThemeStyleSetting.Auto);
            // Setting the value already stored is a no-op: nothing is written, no colours are
            // assigned and no event fires.
            set
            {
                if (StyleSetting != value)
                {
                    // The Preferences key comes from nameof, so renaming this property would
                    // change the key, and earlier saved choices would read back as the Auto
                    // default.
                    Preferences.Set(nameof(StyleSetting), (int) value);
                    // The colours apply straight away; when the setting is Auto, the resolved
                    // style comes from the delegate.
                    ApplyStyle(Style);
                }
            }
        }
        //--------------------------------------------------
        // Fonts
        public string RegularFontName => "Lato-Regular";
        /// <summary>
        /// Font names are the same for both palettes, so a style switch changes no font and raises
        /// no notification for them.
        /// </summary>
        public string BoldFontName => "Lato-Bold";
        public string HeavyFontName => "Lato-Heavy";
        public string HintFontName => "Roboto-Regular";
        //--------------------------------------------------
        // Background
        public Color Background
        {
            get => _background;
            // MvvmCross SetProperty assigns the field and raises PropertyChanged only when the
            // value differs. The setter is private, so only the two Apply methods set colours.
            private set => SetProperty(ref _background, value);
        }
        //--------------------------------------------------
        // Colored Background
        public Color ColoredBackground
        {
            get => _coloredBackground;
            // ApplyLightStyle assigns ProgressBackground from this property, so this assignment
            // has to come earlier in that method.
            private set => SetProperty(ref _coloredBackground, value);
        }
        //--------------------------------------------------
        // Shadow
        public Color Shadow
        {
            get => _shadow;
            // The dark palette uses opaque black for Shadow, so no shadow tint is visible against
            // its dark backgrounds.
            private set => SetProperty(ref _shadow, value);
        }
        //--------------------------------------------------
        // Active
        public Color Active
        {
            get => _active;
            // Both palettes give Active a full-alpha orange tone, since FromArgb with three
            // arguments always sets alpha to 255.
            private set => SetProperty(ref _active, value);
        }
        //--------------------------------------------------
        // Inactive
        public Color Inactive
        {
            get => _inactive;
            private set => SetProperty(ref _inactive, value);
        }
        //--------------------------------------------------
        // Disabled
        public Color Disabled
        {
            get => _disabled;
            // ApplyLightStyle assigns Progressive from this property, so Disabled must be set
            // before that line.
            private set => SetProperty(ref _disabled, value);
        }
        //--------------------------------------------------
        // TextOnActiveBackground
        public Color TextOnActiveBackground
        {
            // Both palettes assign Color.White, so a style switch gives an equal value and
            // SetProperty raises no change for this property.
            get => _textOnActiveBackground;
            private set => SetProperty(ref _textOnActiveBackground, value);
        }
        //--------------------------------------------------
        // NegativeBtnBackground
        public Color NegativeBtnBackground
        {
            get => _negativeBtnBackground;
            // Light palette: copied from Conditional. Dark palette: its own colour.
            private set => SetProperty(ref _negativeBtnBackground, value);
        }
        //--------------------------------------------------
        // NegativeBtnForeground
        public Color NegativeBtnForeground
        {
            get => _negativeBtnForeground;
            // Light palette: copied from ConditionalText, so it matches the conditional tense
            // text.
            private set => SetProperty(ref _negativeBtnForeground, value);
        }
        //--------------------------------------------------
        // PositiveBtnBackground
        public Color PositiveBtnBackground
        {
            get => _positiveBtnBackground;
            // Light palette: copied from Future.
            private set => SetProperty(ref _positiveBtnBackground, value);
        }
        //--------------------------------------------------
        // PositiveBtnForeground
        public Color PositiveBtnForeground
        {
            get => _positiveBtnForeground;
            // Light palette: copied from FutureText.
            private set => SetProperty(ref _positiveBtnForeground, value);
        }
        //--------------------------------------------------
        // Text
        public Color Text
        {
            get => _text;
            // The dark palette uses white at alpha 230 of 255, about 90% opacity, while the light
            // palette is opaque.
            private set => SetProperty(ref _text, value);
        }
        
        //--------------------------------------------------
        // IrregularText
        public Color IrregularText
        {
            get => _irregularText;
            // The dark palette uses alpha 200, about 78% opacity. The light palette is opaque.
            private set => SetProperty(ref _irregularText, value);
        }
        
        //--------------------------------------------------
        // SecondaryText
        public Color SecondaryText
        {
            get => _secondaryText;
            // ApplyLightStyle copies this into ProgressText. Color is a struct, so the copy keeps
            // the value from that moment and does not follow later changes.
            private set => SetProperty(ref _secondaryText, value);
        }
        //--------------------------------------------------
        // TertiaryText
        public Color TertiaryText
        {
            get => _tertiaryText;
            // The dark palette uses white at alpha 102, 40% opacity, the faintest of the three
            // text levels.
            private set => SetProperty(ref _tertiaryText, value);
        }
        //--------------------------------------------------
        // Translation
        public Color Translation
        {
            get => _translation;
            // Light palette: Text's red, green and blue at alpha 225, about 88% opacity. Dark
            // palette: it equals SecondaryText's value.
            private set => SetProperty(ref _translation, value);
        }
        //--------------------------------------------------
        // Hint
        public Color Hint
        {
            get => _hint;
            // Dark palette: alpha 153, 60% opacity. Light palette: alpha 144, about 56%.
            private set => SetProperty(ref _hint, value);
        }
        //--------------------------------------------------
        // Line
        public Color Line
        {
            get => _line;
            private set => SetProperty(ref _line, value);
        }
        //--------------------------------------------------
        // TableText
        public Color TableText
        {
            get => _tableText;
            // The dark palette gives it exactly the value of Text. The light palette uses
            // Color.Black instead of Text's brown.
            private set => SetProperty(ref _tableText, value);
        }
        //--------------------------------------------------
        // Table Footer Header Background
        public Color FooterHeaderBackground
        {
            get => _footerHeaderBackground;
            private set => SetProperty(ref _footerHeaderBackground, value);
        }
        //--------------------------------------------------
        // Typing Incorrect
        public Color TypingIncorrect
        {
            get => _typingIncorrect;
            // The three typing colours use alpha 230 under the dark palette and full alpha under
            // the light one.
            private set => SetProperty(ref _typingIncorrect, value);
        }
        //--------------------------------------------------
        // Typing Accent
        public Color TypingAccent
        {
            get => _typingAccent;
            private set => SetProperty(ref _typingAccent, value);
        }
        //--------------------------------------------------
        // Typing Correct
        public Color TypingCorrect
        {
            get => _typingCorrect;
            private set => SetProperty(ref _typingCorrect, value);
        }
        //--------------------------------------------------
        // Progress Text
        public Color ProgressText
        {
            get => _progressText;
            // Light palette: copied from SecondaryText. Dark palette: its own grey at alpha 230.
            private set => SetProperty(ref _progressText, value);
        }
        //--------------------------------------------------
        // Progress Background
        public Color ProgressBackground
        {
            get => _progressBackground;
            // Light palette: copied from ColoredBackground. Dark palette: its own opaque colour.
            private set => SetProperty(ref _progressBackground, value);
        }
        //--------------------------------------------------
        // Subjunctive
        public Color Subjunctive
        {
            get => _subjunctive;
            private set => SetProperty(ref _subjunctive, value);
        }
        //--------------------------------------------------
        // Subjunctive Text
        public Color SubjunctiveText
        {
            get => _subjunctiveText;
            // Every text colour paired with a mood or tense uses alpha 230 under the dark palette.
            // Their backgrounds are opaque.
            private set => SetProperty(ref _subjunctiveText, value);
        }
        //--------------------------------------------------
        // Imperative
        public Color Imperative
        {
            get => _imperative;
            private set => SetProperty(ref _imperative, value);
        }
        //--------------------------------------------------
        // Progressive
        public Color Progressive
        {
            get => _progressive;
            // Light palette: copied from Disabled, so the two always match there.
            private set => SetProperty(ref _progressive, value);
        }
        //--------------------------------------------------
        // Progressive Text
        public Color ProgressiveText
        {
            get => _progressiveText;
            // Dark palette: Color.LightGray. Light palette: Color.White.
            private set => SetProperty(ref _progressiveText, value);
        }
        //--------------------------------------------------
        // Imperative Text
        public Color ImperativeText
        {
            get => _imperativeText;
            // The light palette gives white text on the Imperative background, while the dark
            // palette uses a tinted pink.
            private set => SetProperty(ref _imperativeText, value);
        }
        //--------------------------------------------------
        // Present
        public Color Present
        {
            get => _present;
            // In both palettes the tense backgrounds are opaque colours set directly rather than
            // copied.
            private set => SetProperty(ref _present, value);
        }
        //--------------------------------------------------
        // Present Text
        public Color PresentText
        {
            get => _presentText;
            private set => SetProperty(ref _presentText, value);
        }
        //--------------------------------------------------
        // Preterite
        public Color Preterite
        {
            get => _preterite;
            private set => SetProperty(ref _preterite, value);
        }
        //--------------------------------------------------
        // Preterite Text
        public Color PreteriteText
        {
            get => _preteriteText;
            private set => SetProperty(ref _preteriteText, value);
        }
        //--------------------------------------------------
        // Imperfect
        public Color Imperfect
        {
            get => _imperfect;
            private set => SetProperty(ref _imperfect, value);
        }
        //--------------------------------------------------
        // Imperfect Text
        public Color ImperfectText
        {
            get => _imperfectText;
            private set => SetProperty(ref _imperfectText, value);
        }
        //--------------------------------------------------
        // Past
        public Color Past
        {
            get => _past;
            private set => SetProperty(ref _past, value);
        }
        //--------------------------------------------------
        // Past Text
        public Color PastText
        {
            get => _pastText;
            private set => SetProperty(ref _pastText, value);
        }
        //--------------------------------------------------
        // Future
        public Color Future
        {
            get => _future;
            // ApplyLightStyle copies this into PositiveBtnBackground after assigning it, so the
            // two must stay in that order.
            private set => SetProperty(ref _future, value);
        }
        //--------------------------------------------------
        // Future Text
        public Color FutureText
        {
            get => _futureText;
            private set => SetProperty(ref _futureText, value);
        }
        //--------------------------------------------------
        // Conditional
        public Color Conditional
        {
            get => _conditional;
            // ApplyLightStyle copies this into NegativeBtnBackground after assigning it.
            private set => SetProperty(ref _conditional, value);
        }
        //--------------------------------------------------
        // Conditional Text
        public Color ConditionalText
        {
            get => _conditionalText;
            // ApplyLightStyle copies this into NegativeBtnForeground, and the light palette's last
            // four lines depend on this assignment coming first.
            private set => SetProperty(ref _conditionalText, value);
        }
        #endregion

        #region private methods

        /// <summary>
        /// If you have platform specific code that sets the theme based on the system's style
        /// getting the system value is different on each platform, call this method 
        /// Also doesn't matter if you don't call this method in such event. 
        /// </summary>
        /// <param name="themeDelegate"></param>
        public void SetDelegate(IThemeDelegate themeDelegate)
        {
            // Unsubscribing the previous delegate keeps its events from still triggering colour
            // changes. Passing the same delegate again ends with exactly one subscription.
            if (_delegate != null)
            {
                _delegate.SystemStyleChanged -= OnSystemStyleChanged;
            }

            _delegate = themeDelegate;
            // Clearing this forces the next ApplyStyle to reassign every colour and raise
            // StyleChanged even if the resolved style is unchanged.
            _lastAppliedStyle = null;
            // Style is read after _delegate is replaced, so under Auto it already reflects the new
            // delegate's SystemStyle.
            ApplyStyle(Style);
            // themeDelegate must not be null: this line dereferences it and would throw
            // NullReferenceException after the colours have already been applied.
            _delegate.SystemStyleChanged += OnSystemStyleChanged;
        }

        /// <summary>
        /// Under a Light or Dark setting, system changes are ignored. Under Auto the event's style
        /// is applied directly instead of asking the delegate again.
        /// </summary>
        private void OnSystemStyleChanged(ThemeStyle newStyle)
        {
            if (StyleSetting == ThemeStyleSetting.Auto)
            {
                Dlog.Info("Needs new style");
                ApplyStyle(newStyle);
            }
        }

        /// <summary>
        /// A repeated request for the style last applied assigns nothing and raises no event. A
        /// null _lastAppliedStyle never equals a style, so the first call always applies.
        /// </summary>
        private void ApplyStyle(ThemeStyle newStyle)
        {
            if (_lastAppliedStyle != newStyle)
            {
                Dlog.Info("Applying style: " + newStyle);

                // Any style other than Dark takes the light palette.
                if (newStyle == ThemeStyle.Dark)
                {
                    ApplyDarkStyle();
                }
                else
                {
                    ApplyLightStyle();
                }

                // The event receives the Style getter's current result, not newStyle, and fires
                // only after every colour property has been assigned.
                StyleChanged?.Invoke(Style);
            }
        }

        /// <summary>
        /// Records Dark before assigning any colour, then sets every colour property. A new colour
        /// property must be assigned here and in ApplyLightStyle, or it keeps the other palette's
        /// value after a switch.
        /// </summary>
        private void ApplyDarkStyle()
        {
            // End case: no need to re-apply style (system switches between dark and light twice every day)
            _lastAppliedStyle = ThemeStyle.Dark;

            //--------------------------------------------------
            // Background: #1F2127
            Background = Color.FromArgb(31, 33, 39);
            //--------------------------------------------------
            // Colored Background: #15171B
            ColoredBackground = Color.FromArgb(21, 23, 27);
            //--------------------------------------------------
            // Shadow
            Shadow = Color.FromArgb(0, 0, 0);
            //--------------------------------------------------
            // Active: #E67919
            Active = Color.FromArgb(230, 121, 25);
            //--------------------------------------------------
            // Inactive: #767180
            Inactive = Color.FromArgb(118, 113, 128);
            //--------------------------------------------------
            // Disabled: #A0A5B4
            Disabled = Color.FromArgb(160, 165, 180);
            //--------------------------------------------------
            // Text on active background
            TextOnActiveBackground = Color.White;
            //--------------------------------------------------
            //Text color
            Text = Color.FromArgb(230, 255, 255, 255); //E6 FF FF FF
            //--------------------------------------------------
            // Secondary Text
            SecondaryText = Color.FromArgb(178, 255, 255, 255); //B2 FF FF FF
            //--------------------------------------------------
            // Tertiary Text
            TertiaryText = Color.FromArgb(102, 255, 255, 255); //66 FF FF FF
            //--------------------------------------------------
            // Irregular Text
            IrregularText = Color.FromArgb(200, 255, 97, 116); //C8 FF 61 74
            //--------------------------------------------------
            // Table text
            TableText = Color.FromArgb(230, 255, 255, 255);
            //--------------------------------------------------
            // Table Footer Header Background: #161616
            FooterHeaderBackground = Color.FromArgb(22, 22, 22);
            //--------------------------------------------------
            // Translation
            Translation = Color.FromArgb(178, 255, 255, 255); //B2 FF FF FF
            //--------------------------------------------------
            // Line
            Line = Color.FromArgb(97, 103, 123);
            //--------------------------------------------------
            // Hint
            Hint = Color.FromArgb(153, 160, 165, 180);
            //--------------------------------------------------
            // Typing Incorrect
            TypingIncorrect = Color.FromArgb(230, 255, 97, 116);
            //--------------------------------------------------
            // Typing Accent
            TypingAccent = Color.FromArgb(230, 255, 215, 35);
            //--------------------------------------------------
            // Typing Correct
            TypingCorrect = Color.FromArgb(230, 156, 255, 68);
            //--------------------------------------------------
            // Progress Text
            ProgressText = Color.FromArgb(230, 160, 165, 180);
            //--------------------------------------------------
            // Progress Background
            ProgressBackground = Color.FromArgb(49, 55, 74);
            //--------------------------------------------------
            // Subjunctive: #373A46
            Subjunctive = Color.FromArgb(55, 58, 70);
            //--------------------------------------------------
            // Subjunctive Text: #BBC4DF
            SubjunctiveText = Color.FromArgb(230, 187, 196, 223);
            //--------------------------------------------------
            // Imperative: #44232C
            Imperative = Color.FromArgb(68, 35, 44);
            //--------------------------------------------------
            // Imperative Text: #FFA4AF
            ImperativeText = Color.FromArgb(230, 255, 164, 175);
            //--------------------------------------------------
            // Progressive
            Progressive = Color.FromArgb(20, 22, 26);
            //--------------------------------------------------
            // Progressive Text
            ProgressiveText = Color.LightGray;
            //--------------------------------------------------
            // Present: #264052
            Present = Color.FromArgb(38, 64, 82);
            //--------------------------------------------------
            // Present Text
            PresentText = Color.FromArgb(230, 146, 218, 255);
            //--------------------------------------------------
            // Preterite: #322C52
            Preterite = Color.FromArgb(50, 44, 82);
            //--------------------------------------------------
            // Preterite Text
            PreteriteText = Color.FromArgb(230, 173, 165, 255);
            //--------------------------------------------------
            // Imperfect: #44234D
            Imperfect = Color.FromArgb(68, 35, 77);
            //--------------------------------------------------
            // Imperfect Text
            ImperfectText = Color.FromArgb(230, 238, 161, 243);
            //--------------------------------------------------
            // Past: #3E2C22
            Past = Color.FromArgb(62, 44, 34);
            //--------------------------------------------------
            // Past Text
            PastText = Color.FromArgb(230, 228, 154, 118);
            //--------------------------------------------------
            // Future: #2C431F
            Future = Color.FromArgb(44, 67, 31);
            //--------------------------------------------------
            // Future Text
            FutureText = Color.FromArgb(230, 133, 247, 121);
            //--------------------------------------------------
            // Conditional: #463E1F
            Conditional = Color.FromArgb(70, 62, 31);
            //--------------------------------------------------
            // Conditional Text
            ConditionalText = Color.FromArgb(230, 241, 206, 112);
            //--------------------------------------------------
            // Negative Button Background: #47272B
            NegativeBtnBackground = Color.FromArgb(71, 39, 43);
            
            // Negative Button Foreground: #CD5454
            NegativeBtnForeground = Color.FromArgb(205, 84, 84);
            //--------------------------------------------------
            // Positive Button Background: #2A3C1C
            PositiveBtnBackground = Color.FromArgb(42, 60, 28);
            // Positive Button Foreground: #799E40
            PositiveBtnForeground = Color.FromArgb(121, 158, 64);
        }

        /// <summary>
        /// Seven colours here are copies of values assigned earlier in the method: ProgressText,
        /// ProgressBackground, Progressive and the four button colours. Each source assignment has
        /// to stay above its copy, or the copy takes the previous palette's value.
        /// </summary>
        private void ApplyLightStyle() 
        {
            // End case: no need to re-apply style (system switches between dark and light twice every day)
            _lastAppliedStyle = ThemeStyle.Light;

            //--------------------------------------------------
            // Background
            // Whte #FFFFFF
            Background = Color.FromArgb(255, 255, 255);
            //--------------------------------------------------
            // Colored Background
            // Peach #FFE7D0
            ColoredBackground = Color.FromArgb(255, 231, 208);
            //--------------------------------------------------
            // Shadow
            // Dark peach #F6CAA7
            Shadow = Color.FromArgb(246, 202, 167);
            //--------------------------------------------------
            // Active
            // Orange #FFA943
            Active = Color.FromArgb(255, 169, 67);
            //--------------------------------------------------
            // Inactive
            // Grey #656070
            Inactive = Color.FromArgb(101, 96, 112); 
            //--------------------------------------------------
            // Disabled
            // Blonde-brown #837B72
            Disabled = Color.FromArgb(131, 123, 114);
            //--------------------------------------------------
            // Text on active background
            // White #FFFFFF
            TextOnActiveBackground = Color.White;
            //--------------------------------------------------
            // Text
            // Brown #4B3C35
            Text = Color.FromArgb(75, 60, 53);
            //--------------------------------------------------
            // Secondary Text
            // Dark grey #5E5E5E 
            SecondaryText = Color.FromArgb(94, 94, 94);
            //--------------------------------------------------
            // Tertiary Text
            // Light grey #AAAAAA
            TertiaryText = Color.FromArgb(170, 170, 170);
            //--------------------------------------------------
            // Irregular Text
            // Dark Red #CC0033
            IrregularText = Color.FromArgb(204, 0, 51);
            //--------------------------------------------------
            // Table text
            // Black (Body table)
            TableText = Color.Black;
            //--------------------------------------------------
            // Table Footer-Header
            // Grey #f7f7f7
            FooterHeaderBackground = Color.FromArgb(247, 247, 247);
            //--------------------------------------------------
            // Translation
            // Brown (aforementioned Text)
            Translation = Color.FromArgb(225, 75, 60, 53);
            //--------------------------------------------------
            // Hint
            // Light brown
            Hint = Color.FromArgb(144, 67, 56, 51);
            //--------------------------------------------------
            // Line
            // Brown 
            Line = Color.FromArgb(75, 60, 53);
            //--------------------------------------------------
            // Typing Incorrect
            // Aka Red // EA344A
            TypingIncorrect = Color.FromArgb(234, 52, 74);
            //--------------------------------------------------
            // Typing Accent
            // Aka Yellow // E9B200
            TypingAccent = Color.FromArgb(233, 178, 0);
            //--------------------------------------------------
            // Typing Correct
            // Aka Green // 68B300
            TypingCorrect = Color.FromArgb(104, 179, 0);
            //--------------------------------------------------
            // Progress Text
            // Dark grey
            ProgressText = SecondaryText;
            //--------------------------------------------------
            // Progress Background
            // Colored background
            ProgressBackground = ColoredBackground;
            //--------------------------------------------------
            // Subjunctive
            // #E3E3E3
            Subjunctive = Color.FromArgb(227, 227, 227);
            //--------------------------------------------------
            // Subjunctive Text
            // Carbon #737373
            SubjunctiveText = Color.FromArgb(115, 115, 115);
            //--------------------------------------------------
            // Imperative
            // #FF6170
            Imperative = Color.FromArgb(255, 97, 112);
            //--------------------------------------------------
            // Imperative Text
            // white
            ImperativeText = Color.FromArgb(255, 255, 255);
            //--------------------------------------------------
            // Progressive
            Progressive = Disabled;
            // Has no section comment of its own; it belongs with Progressive above it.
            ProgressiveText = Color.White;
            //--------------------------------------------------
            // Present
            // #D6F1FE
            Present = Color.FromArgb(214, 241, 254);
            //--------------------------------------------------
            // Present Text
            // Ocean #299CB5
            PresentText = Color.FromArgb(41, 156, 181);
            //--------------------------------------------------
            // Preterite
            // E6DAFC
            Preterite = Color.FromArgb(230, 218, 252);
            //--------------------------------------------------
            // Preterite Text
            // Lavender #7A4DCD
            PreteriteText = Color.FromArgb(122, 77, 205);
            //--------------------------------------------------
            // Imperfect
            // Baby pink #FFC6F0
            Imperfect = Color.FromArgb(255, 198, 240);
            //--------------------------------------------------
            // Imperfect Text
            // Rose #C448B1
            ImperfectText = Color.FromArgb(196, 72, 177);
            //--------------------------------------------------
            // Past
            // Beige #F0CBAF
            Past = Color.FromArgb(240, 203, 175);
            //--------------------------------------------------
            // Past Text
            // Cinnamon #A86541
            PastText = Color.FromArgb(168, 101, 65);
            //--------------------------------------------------
            // Future
            // Light mint#DCF996
            Future = Color.FromArgb(220, 249, 150);
            //--------------------------------------------------
            // Future Text
            // Jungle green #60A212
            FutureText = Color.FromArgb(96, 162, 18);
            //--------------------------------------------------
            // Conditional
            // Lemon #FFE680
            Conditional = Color.FromArgb(255, 230, 128);
            //--------------------------------------------------
            // Conditional Text
            // Amber #CE7500
            ConditionalText = Color.FromArgb(206, 117, 0);
            //--------------------------------------------------
            // Negative Button Background
            NegativeBtnBackground = Conditional;
            // Negative Button Foreground
            NegativeBtnForeground = ConditionalText;
            //--------------------------------------------------
            // Positive Button Background
            PositiveBtnBackground = Future;
            // Positive Button Foreground
            PositiveBtnForeground = FutureText;
        }

        #endregion Private
    }
}
