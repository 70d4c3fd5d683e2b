/*
 * A SQLite row holding the six pronoun forms of one verb for one mood, tense and perfect flag.
 * ResolveId packs a verb id and such a paradigm, plus an optional pronoun, into one decimal-digit
 * integer. PropertiesFromId unpacks that integer again by division and remainder.
 */
using System;
using SQLite;

namespace TorriVo.Core
{
    public class Conjugation
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int VerbId { get; set; }
        public MoodType Mood { get; set; }
        public TenseType Tense { get; set; }
        public bool IsPerfect { get; set; }

        public string Yo { get; set; }
        public string Tu { get; set; }
        public string El { get; set; }
        public string Nosotros { get; set; }
        public string Vosotros { get; set; }
        public string Ellos { get; set; }
        
        public string VerbFormForPronoun(PronounType pronoun)
        {
            // Any other value, PronounType.None included, reaches the throwing default.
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
                default: // this never happens
                    throw new Exception("Wrong pronoun for conjugation");
            }
        }
        
        /// <summary>
        /// Overload that unpacks the Paradigm's Mood, Tense and IsPerfect.
        /// </summary>
        public static int ResolveId(int verbId, Paradigm paradigm, PronounType pronoun = PronounType.None)
        {
            return ResolveId(verbId, paradigm.Mood, paradigm.Tense, paradigm.IsPerfect, pronoun);
        }
        
        public static int ResolveId(int verbId, MoodType mood, TenseType tense, bool isPerfect, PronounType pronoun = PronounType.None)
        {
            // Each of mood, tense and pronoun needs one decimal digit, so each must be 0 to 9 or
            // the digits collide. For example, verb 5, mood 1, tense 2, perfect and pronoun 3 give
            // 1005*10000 + 1000 + 200 + 10 + 3 = 10051213. Since int tops out near 2.147 billion,
            // verbId + 1000 must stay at or below 214748.
            return (verbId + 1000) * 10000 + (int)mood * 1000 + (int)tense * 100 + (isPerfect ? 10 : 0) + (int)pronoun;
        }
        
        public static (int VerbId, MoodType Mood, TenseType tense, bool isperfect, PronounType pronoun) PropertiesFromId(int id)
        {
            // Zero is treated as "no id" and returns MoodType.Error rather than decoding to verb
            // -1000.
            if (id == 0)
            {
                return (0, MoodType.Error, TenseType.None, false, PronounType.None);
            }

            // This reverses ResolveId. For 10051213: 1005 - 1000 = 5, then 1213/1000 = 1 for mood,
            // 213/100 = 2 for tense, 13/10 = 1 so perfect, and 3 for the pronoun.
            int verbId = id / 10000 - 1000;
            MoodType mood = (MoodType) (id % 10000 / 1000);
            TenseType tense = (TenseType) (id % 1000 / 100);
            bool isPerfect = (id % 100 / 10) != 0;
            PronounType pronoun = (PronounType) (id % 10);
            
            return (verbId, mood, tense, isPerfect, pronoun);
        }
    }
}
