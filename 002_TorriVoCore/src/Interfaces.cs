/*
 * Declares the shared enums and service contracts the core uses: flag enums for verb endings and
 * regularity that combine bitwise, plain enums for theme, tense, mood, pronoun, reflexive,
 * infinitive display and purchase state, and interfaces for in-app billing, speech and the system
 * theme. Several enums reserve zero for Error or None, so an unset value stands apart from every
 * real choice.
 */
using TorriVo.Core.ViewModels;
using System;
using System.Threading.Tasks;

namespace TorriVo.Core
{
    [Flags]
    public enum EndingType
    {
        /// <summary>
        /// Each ending takes its own bit, so a filter such as Ar | Ir is 0x5 and All is 0x7, while
        /// Error at zero means no bit is set.
        /// </summary>
        Error   = 0x0,
        Ar      = 0x1,
        Er      = 0x2,
        Ir      = 0x4,
        All     = Ar | Er | Ir,
    }

    public enum ThemeStyle
    {
        Light = 0,
        Dark,
    }

    public enum ThemeStyleSetting
    {
        Auto,
        Light,
        Dark,
    }

    public enum Reflexive
    {
        No = 0,
        Yes,
        Always,
    }

    [Flags]
    public enum RegularityType
    {
        /// <summary>
        /// Placeholder, used when settings default value not yet initialized
        /// </summary>
        None         = 0,
        Regular      = 1 << 0, 
        Orthography  = 1 << 1, 
        Irregular    = 1 << 2, 
        All          = Regular | Orthography | Irregular,
    }
    public enum TenseType
    {
        None = 0,
        Present,
        Preterite,

        /// <summary>
        /// it could be Imperfect or ImperfectAlt depending on the "se|ra" settings variable
        /// </summary>
        Imperfect,
        ImperfectAlt,
        Past,
        Conditional,
        Future,
        Negative,
    }

    public enum MoodType
    {
        Error = 0,
        Indicative,
        Subjunctive,
        Imperative,
        Progressive
    }

    public enum PronounType
    {
        None = 0,
        /// <summary>
        /// Yo is pinned to 1, so the six pronouns run from 1 to 6 after None.
        /// </summary>
        Yo = 1,
        Tu,
        El,
        Nosotros,
        Vosotros,
        Ellos,
    }

    public enum InfinitivesInPractice
    {
        Error = 0,
        Both,
        EnglishOnly,
        SpanishOnly,
    }

    public enum RhymeLength
    {
        /// <summary>
        /// Values start at 2 instead of 0, so casting to int gives 2, 3 or 4 and not an ordinal.
        /// </summary>
        Short = 2,
        Medium = 3,
        Long = 4,
    }

    public enum PurchaseResult
    {
        NotPurchased = 0,
        Purchased,
        Pending,
    }
    public interface IInAppBillingService
    {
        String LastExceptionMessage { get; }

        Task<Plugin.InAppBilling.InAppBillingProduct> FetchProductInfoAsync();
        Task<PurchaseResult> PurchaseItemAsync();
        Task<PurchaseResult> WasItemPurchasedAsync();
    }

    public interface IPronunciationService
    {
        bool DidInitialize { get; }
        Task InitializeAsync();
        bool CanPronounceSpanish();
        Task SpeakAsync(String text, bool useEuropeanSpanish);

        String DebugInfo { get; }

    }

    public interface IThemeDelegate
    {
        ThemeStyle SystemStyle { get; }
        event Action<ThemeStyle> SystemStyleChanged;
    }



}
