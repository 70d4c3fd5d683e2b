/*
 * Stores a verb's irregularity as one SQLite row per verb, with one long per paradigm. Each long
 * packs six two-digit regularity codes, one per pronoun. RegularityForParadigm asks
 * ValueForParadigm for the long that matches a mood, tense and perfect flag, then splits it into a
 * ConjugationRegularity struct. A zero long, whether stored or returned for an unsupported
 * paradigm, means every pronoun is regular.
 */
using SQLite;

namespace TorriVo.Core
{
    /// <summary>
    /// This is a structure that makes it easier to save simple info about conjugation irregularity
    /// After importing, it's used both internally or as a helper structure for UI
    /// Note: not each verb needs this store: if there's no irregularity in certain tense the stored value is 0 and the tense counts as regular
    /// Most regular verbs have an empty irregularity object 
    /// </summary>
    public class Irregularity
    {
        /// <summary>
        /// VerbId is primary
        /// </summary>
        [PrimaryKey]
        public int VerbId { get; set; }
        
        /// <summary>
        /// This is just a parsing shortcut. We store 6 values (2 decimal digits each) in one var, one per pronoun per tense.
        /// Ordered as Yo, Tu, El, Nosotros, Vosotros, Ellos
        /// </summary>
        public long Present { get; set; }
        /// <summary>
        /// This and each field below use the same six-pair packing as Present, each belonging to
        /// the paradigm that ValueForParadigm maps to it.
        /// </summary>
        public long Preterite { get; set; }
        public long Imperfect { get; set; }
        public long Conditional { get; set; }
        public long Future { get; set; }
        public long PresentPerfect { get; set; }
        public long PreteritePerfect { get; set; }
        public long PastPerfect { get; set; }
        public long ConditionalPerfect { get; set; }
        public long FuturePerfect { get; set; }
        public long SubjPresent { get; set; }
        public long SubjImperfect { get; set; }
        public long SubjImperfectAlt { get; set; }
        public long SubjFuture { get; set; }
        public long SubjPresentPerfect { get; set; }
        public long SubjPastPerfect { get; set; }
        public long SubjFuturePerfect { get; set; }
        public long Imperative { get; set; }
        public long NegativeImperative { get; set; }
        public long ProgPresent { get; set; }
        public long ProgPreterite { get; set; }
        public long ProgImperfect { get; set; }
        public long ProgConditional { get; set; }
        public long ProgFuture { get; set; }
        
        /// <summary>
        /// The result always has all six pronouns set: either decoded from the packed value or all
        /// Regular.
        /// </summary>
        public ConjugationRegularity RegularityForParadigm(Paradigm paradigm)
        {
            long regValue = ValueForParadigm(paradigm);
            // This check keeps zero from being split into six zero codes and returns the
            // all-Regular struct instead.
            if (regValue == 0)
            {
                return ConjugationRegularity.CreateRegular();
            }

            // Yo sits in the digits from 10^10 upward, then Tu, El, Nosotros, Vosotros and Ellos
            // each two digits lower. For example, 10002000003 splits into Yo 1, Tu 0, El 2,
            // Nosotros 0, Vosotros 0 and Ellos 3. Yo is divided but not reduced by a remainder, so
            // it alone can carry codes above 99.
            return new ConjugationRegularity
            {
                Yo = (RegularityType)(int)(regValue / 10000000000L),
                Tu = (RegularityType)(int)(regValue % 10000000000L / 100000000L),
                El = (RegularityType)(int)(regValue % 100000000L / 1000000L),
                
                Nosotros = (RegularityType)(int)(regValue % 1000000L / 10000L),
                Vosotros = (RegularityType)(int)(regValue % 10000L / 100L),
                Ellos = (RegularityType)(int)(regValue % 100L)
            };
        }

        /// <summary>
        /// There's one number for each type of paradigm
        /// Returns 0 if the paradigm is not supported
        /// </summary>
        /// <param name="paradigm"></param>
        /// <returns></returns>
        private long ValueForParadigm(Paradigm paradigm)
        {
            // The three parts are copied out once so every branch below tests the same values.
            MoodType mood = paradigm.Mood;
            TenseType tense = paradigm.Tense;
            bool perfect = paradigm.IsPerfect;
            
            // Imperative is checked first and ignores IsPerfect. Negative selects
            // NegativeImperative, and every other tense, None included, selects Imperative.
            if (mood == MoodType.Imperative)
            {
                if (tense == TenseType.Negative) { return NegativeImperative; }
                return Imperative;
            }
            
            if (mood == MoodType.Indicative)
            {
                // Perfect indicative has no Imperfect slot and plain indicative has no Past slot.
                // Those pairs fall out of the switch to the error return.
                if (perfect)
                {
                    switch (tense)
                    {
                        case TenseType.Present: return PresentPerfect;
                        case TenseType.Preterite: return PreteritePerfect;
                        case TenseType.Past: return PastPerfect;
                        case TenseType.Conditional: return ConditionalPerfect;
                        case TenseType.Future: return FuturePerfect;
                    }
                }
                else
                {
                    switch (tense)
                    {
                        case TenseType.Present: return Present;
                        case TenseType.Preterite: return Preterite;
                        case TenseType.Imperfect: return Imperfect;
                        case TenseType.Conditional: return Conditional;
                        case TenseType.Future: return Future;
                    }
                }
            }
            else if (mood == MoodType.Subjunctive)
            {
                // Perfect subjunctive covers Present, Past and Future. Plain subjunctive covers
                // Present, Imperfect, ImperfectAlt and Future, and nothing else matches.
                if (perfect)
                {
                    switch (tense)
                    {
                        case TenseType.Present: return SubjPresentPerfect;
                        case TenseType.Past: return SubjPastPerfect;
                        case TenseType.Future: return SubjFuturePerfect;
                    }
                }
                else
                {
                    switch (tense)
                    {
                        case TenseType.Present: return SubjPresent;
                        case TenseType.Imperfect: return SubjImperfect;
                        case TenseType.ImperfectAlt: return SubjImperfectAlt;
                        case TenseType.Future: return SubjFuture;
                    }
                }
            }
            else if (mood == MoodType.Progressive)
            {
                // Progressive ignores IsPerfect, so a perfect progressive paradigm reads the same
                // field as the plain one.
                switch (tense)
                {
                    case TenseType.Present: return ProgPresent;
                    case TenseType.Preterite: return ProgPreterite;
                    case TenseType.Imperfect: return ProgImperfect;
                    case TenseType.Conditional: return ProgConditional;
                    case TenseType.Future: return ProgFuture;
                }
            }

            // Unmatched combinations, including MoodType.Error and any preterite subjunctive, end
            // here. The 0 makes RegularityForParadigm report every pronoun as Regular.
            Dlog.Error("Wrong paradigm sent to Irregularity: " + paradigm.Key);
            return 0;
        }
    }

    /// <summary>
    /// "View-model" structure used by UI
    /// </summary>
    public struct ConjugationRegularity
    {
        /// <summary>
        /// One code per pronoun. A default-constructed struct holds RegularityType's zero value in
        /// each field, not Regular, unlike CreateRegular.
        /// </summary>
        public RegularityType Yo;
        public RegularityType Tu;
        public RegularityType El;
        public RegularityType Nosotros;
        public RegularityType Vosotros;
        public RegularityType Ellos;

        /// <summary>
        /// Unlike Conjugation.VerbFormForPronoun, an unknown pronoun such as PronounType.None does
        /// not throw here and yields RegularityType.None instead.
        /// </summary>
        public RegularityType RegularityForPronoun(PronounType pronoun)
        {
            switch (pronoun)
            {
                case PronounType.Yo:
                    return Yo;
                case PronounType.Tu:
                    return Tu;
                case PronounType.El:
                    return El;
                case PronounType.Nosotros:
                    return Nosotros;
                case PronounType.Vosotros:
                    return Vosotros;
                case PronounType.Ellos:
                    return Ellos;
                default:
                    Dlog.Error("Wrong pronoun sent to ConjugationRegularity");
                    return RegularityType.None;
            }
        }

        /// <summary>
        /// This is the value RegularityForParadigm returns for every zero or unsupported paradigm.
        /// </summary>
        public static ConjugationRegularity CreateRegular()
        {
            return new ConjugationRegularity
            {
                Yo = RegularityType.Regular,
                Tu = RegularityType.Regular,
                El = RegularityType.Regular,
                Nosotros = RegularityType.Regular,
                Vosotros = RegularityType.Regular,
                Ellos = RegularityType.Regular
            };
        }
    }
}
