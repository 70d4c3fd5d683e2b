/*
 * Turns MoodType and TenseType values into fixed string keys. Values with no case fall back to
 * "<ERROR>" for a mood and "none" for a tense, so neither method throws.
 */
using MvvmCross;
using MvvmCross.Exceptions;
using MvvmCross.Localization;
using MvvmCross.IoC;
using MvvmCross.ViewModels;

namespace TorriVo.Core
{
    public static class EnumExtensions
    {
        public static string Key(this MoodType mood)
        {
            switch (mood)
            {
                case MoodType.Indicative:
                    return "indicative";
                case MoodType.Subjunctive:
                    return "subjunctive";
                case MoodType.Imperative:
                    return "imperative";
                case MoodType.Progressive:
                    return "progressive";
            }

            // Reached by any mood without a case, for example MoodType.Error.
            return "<ERROR>";
        }

        public static string Key(this TenseType tense)
        {
            switch (tense)
            {
                case TenseType.Present:
                    return "present";
                case TenseType.Preterite:
                    return "preterite";
                case TenseType.Imperfect:
                    return "imperfect";
                // "imperfectAlt" is the only key here with an uppercase letter.
                case TenseType.ImperfectAlt:
                    return "imperfectAlt";
                case TenseType.Past:
                    return "past";
                case TenseType.Conditional:
                    return "conditional";
                case TenseType.Future:
                    return "future";
                case TenseType.Negative:
                    return "negative";
            }

            // Reached by TenseType.None and any other unlisted tense.
            return "none";
        }
    }
}
