/*
 * Defines a fixed set of verb conjugation paradigms, each a combination of mood, tense and a
 * perfect flag, and resolves display names for them. A static list builds every allowed instance
 * once. The static constructor then indexes those instances by a string key derived from the three
 * values, and both Get overloads look them up by that key. Equality and hashing depend on the key
 * alone. Name resolution returns hard-coded Spanish labels when asked for Spanish, and otherwise
 * fetches text through Tools.GetText under the "paradigms" section.
 */
using System;
using System.Collections.Generic;

namespace TorriVo.Core
{
    public class Paradigm
    {
        /// <summary>
        /// Holds the only registered instances: 10 indicative, 7 subjunctive, 2 imperative and 5
        /// progressive, 24 in all. Indicative perfect uses Past where the non-perfect forms use
        /// Imperfect, so Indicative+Imperfect+perfect is absent and Get throws for it. Adding a
        /// combination here is what makes it reachable through Get, and its names must also be
        /// covered in ResolveName, or naming it throws.
        /// </summary>
        private static readonly List<Paradigm> _validParadigms = new List<Paradigm> {
            // INDICATIVE
            new Paradigm(MoodType.Indicative, TenseType.Present, false),
            new Paradigm(MoodType.Indicative, TenseType.Preterite, false),
            new Paradigm(MoodType.Indicative, TenseType.Imperfect, false),
            new Paradigm(MoodType.Indicative, TenseType.Conditional, false),
            new Paradigm(MoodType.Indicative, TenseType.Future, false),
            new Paradigm(MoodType.Indicative, TenseType.Present, true),
            new Paradigm(MoodType.Indicative, TenseType.Preterite, true),
            new Paradigm(MoodType.Indicative, TenseType.Past, true),
            new Paradigm(MoodType.Indicative, TenseType.Conditional, true),
            new Paradigm(MoodType.Indicative, TenseType.Future, true),
            // SUBJUNCTIVE
            new Paradigm(MoodType.Subjunctive, TenseType.Present, false),
            new Paradigm(MoodType.Subjunctive, TenseType.Imperfect, false),
            new Paradigm(MoodType.Subjunctive, TenseType.ImperfectAlt, false),
            new Paradigm(MoodType.Subjunctive, TenseType.Future, false),
            new Paradigm(MoodType.Subjunctive, TenseType.Present, true),
            new Paradigm(MoodType.Subjunctive, TenseType.Past, true),
            new Paradigm(MoodType.Subjunctive, TenseType.Future, true),
            // IMPERATIVE
            new Paradigm(MoodType.Imperative, TenseType.None, false),
            new Paradigm(MoodType.Imperative, TenseType.Negative, false),
            // PROGRESSIVE
            new Paradigm(MoodType.Progressive, TenseType.Present, false),
            new Paradigm(MoodType.Progressive, TenseType.Preterite, false),
            new Paradigm(MoodType.Progressive, TenseType.Imperfect, false),
            new Paradigm(MoodType.Progressive, TenseType.Conditional, false),
            new Paradigm(MoodType.Progressive, TenseType.Future, false)
        };

        /// <summary>
        /// This field is declared after _validParadigms, so it is still null while the list
        /// initializer runs the constructor 24 times. That is why the constructor checks for null
        /// before its duplicate test.
        /// </summary>
        private static readonly Dictionary<string, Paradigm> _paradigmsByKey = new Dictionary<string, Paradigm>();
        /// <summary>
        /// Runs after all static field initializers, so the list is complete here and every entry
        /// gets indexed before any Get call.
        /// </summary>
        static Paradigm()
        {
            foreach (var p in _validParadigms)
            {
                // If two list entries produced the same key, Dictionary.Add would throw, and the
                // type would fail to initialize on first use.
                _paradigmsByKey.Add(p.Key, p);
            }
        }

        /// <summary>
        /// Returns a new list so callers cannot add to or remove from the master list, although the
        /// elements are the same shared instances.
        /// </summary>
        public static List<Paradigm> ValidParadigms()
        {
            return new List<Paradigm>(_validParadigms);
        }

        /// <summary>
        /// An unknown key makes the dictionary indexer throw KeyNotFoundException instead of
        /// returning null.
        /// </summary>
        public static Paradigm Get(string key)
        {
            return _paradigmsByKey[key];
        }

        public static Paradigm Get(MoodType mood, TenseType tense, bool isPerfect)
        {
            // Builds the key with the same ResolveKey the constructor used, so the lookup matches
            // the registered entry. A combination missing from the list throws
            // KeyNotFoundException.
            var key = ResolveKey(mood, tense, isPerfect);
            return _paradigmsByKey[key];
        }

        public MoodType Mood { get; }
        public TenseType Tense { get; }
        public bool IsPerfect { get; }
        public string Key { get; }

        /// <summary>
        /// The key is the mood key, an underscore and the tense key, plus "_perfect" only when
        /// isPerfect is true. For example, Subjunctive+Future gives two keys that differ only by
        /// that suffix, so perfect and non-perfect forms never collide.
        /// </summary>
        private static string ResolveKey(MoodType mood, TenseType tense, bool isPerfect)
        {
            return mood.Key() + "_" + tense.Key() + (isPerfect ? "_perfect" : String.Empty);
        }

        public Paradigm(MoodType mood, TenseType tense, bool isPerfect)
        {
            Mood = mood;
            Tense = tense;
            IsPerfect = isPerfect;
            Key = ResolveKey(Mood, Tense, IsPerfect);
            // Once static setup has finished, constructing any combination already in the list
            // throws, so outside code cannot create a second instance of a registered paradigm.
            // Combinations not in the list can still be constructed, but they are never added to
            // the dictionary, and Get will not find them.
            if (_paradigmsByKey != null && _paradigmsByKey.ContainsKey(Key))
            {
                throw new Exception("Paradigm instance already exists: " + Key);
            }
        }

        public override bool Equals(object obj)
        {
            // Requires the exact same runtime type, so a derived instance never equals a base one
            // even with the same key.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            var paradigm = (Paradigm)obj;
            // Two instances with the same mood, tense and perfect flag are equal because they
            // share a key.
            return Key == paradigm.Key;
        }

        public override string ToString()
        {
            return Key;
        }

        public override int GetHashCode()
        {
            // Hashes the same Key that Equals compares, so equal instances land in the same
            // dictionary or set bucket.
            return Key.GetHashCode();
        }

        /// <summary>
        /// Splits the name into a tense label and a mood label for callers that show them
        /// separately.
        /// </summary>
        public (string tensePart, string moodName) TenseAndMoodNames(bool spanish)
        {
            return ResolveTenseAndMoodNames(spanish, Mood, Tense, IsPerfect);
        }

        /// <summary>
        /// Differs from FullName only in the non-Spanish subjunctive cases where ResolveName checks
        /// its fullName argument.
        /// </summary>
        public string ShortenedName(bool spanish)
        {
            return ResolveName(spanish, Mood, Tense, IsPerfect, false);
        }

        public string FullName(bool spanish)
        {
            return ResolveName(spanish, Mood, Tense, IsPerfect, true);
        }

        /// <summary>
        /// The first tuple item is null for the imperative and for unhandled moods. It is an empty
        /// string when the tense matches no case in its branch.
        /// </summary>
        public static (string tensePart, string moodName) ResolveTenseAndMoodNames(bool spanish, MoodType mood, TenseType tense, bool isPerfect)
        {
            if (mood == MoodType.Imperative)
            {
                if (tense == TenseType.Negative)
                {
                    // Imperative has no separate tense label, so the whole name goes in the mood
                    // slot.
                    return (null, spanish ? "Imperativo negativo" : Tools.GetText("paradigms", "imperative.negative"));
                }
                else
                {
                    return (null, spanish ? "Imperativo" : Tools.GetText("paradigms", "imperative"));
                }
            }
            else
            {
                // Starts empty rather than null, so an unmatched tense in the indicative or
                // subjunctive branches yields "" as the tense label.
                string tensePart = String.Empty;
                if (mood == MoodType.Indicative || mood == MoodType.Progressive)
                {
                    // Progressive only changes the mood label. Its tense labels below reuse the
                    // indicative text keys and Spanish strings.
                    var moodPart = mood == MoodType.Indicative ? (spanish ? "Indicativo" : Tools.GetText("paradigms", "indicative")) : (spanish ? "Progresivo" : Tools.GetText("paradigms", "progressive"));
                    // Progressive with isPerfect set also lands here and gets the perfect labels,
                    // even though no progressive perfect paradigm is registered.
                    if (isPerfect)
                    {
                        switch (tense)
                        {
                            case TenseType.Present:
                                tensePart = spanish ? "Pretérito perfecto" : Tools.GetText("paradigms", "indicative.present.perfect");
                                break;
                            case TenseType.Preterite:
                                tensePart = spanish ? "Pretérito anterior" : Tools.GetText("paradigms", "indicative.preterite.perfect");
                                break;
                            case TenseType.Past:
                                tensePart = spanish ? "Pretérito pluscuamperfecto" : Tools.GetText("paradigms", "indicative.past.perfect");
                                break;
                            case TenseType.Conditional:
                                tensePart = spanish ? "Condicional perfecto" : Tools.GetText("paradigms", "indicative.conditional.perfect");
                                break;
                            case TenseType.Future:
                                tensePart = spanish ? "Futuro perfecto" : Tools.GetText("paradigms", "indicative.future.perfect");
                                break;
                        }
                    }
                    else
                    {
                        switch (tense)
                        {
                            case TenseType.Present:
                                tensePart = spanish ? "Presente" : Tools.GetText("paradigms", "indicative.present");
                                break;
                            case TenseType.Preterite:
                                tensePart = spanish ? "Pretérito indefinido" : Tools.GetText("paradigms", "indicative.preterite");
                                break;
                            case TenseType.Imperfect:
                                tensePart = spanish ? "Pretérito imperfecto" : Tools.GetText("paradigms", "indicative.imperfect");
                                break;
                            case TenseType.Conditional:
                                tensePart = spanish ? "Condicional" : Tools.GetText("paradigms", "indicative.conditional");
                                break;
                            case TenseType.Future:
                                tensePart = spanish ? "Futuro" : Tools.GetText("paradigms", "indicative.future");
                                break;
                        }
                    }
                    // For Indicative+Present+perfect in Spanish this returns ("Pretérito
                    // perfecto", "Indicativo").
                    return (tensePart, moodPart);
                }
                else if (mood == MoodType.Subjunctive)
                {
                    // Subjunctive perfect covers Present, Past and Future, matching the three
                    // registered perfect subjunctive entries.
                    if (isPerfect)
                    {
                        switch (tense)
                        {
                            case TenseType.Present:
                                tensePart = spanish ? "Pretérito perfecto" : Tools.GetText("paradigms", "subjunctive.present.perfect");
                                break;
                            case TenseType.Past:
                                tensePart = spanish ? "Pluscuamperfecto" : Tools.GetText("paradigms", "subjunctive.past.perfect");
                                break;
                            case TenseType.Future:
                                tensePart = spanish ? "Futuro perfecto" : Tools.GetText("paradigms", "subjunctive.future.perfect");
                                break;
                        }
                    }
                    else
                    {
                        switch (tense)
                        {
                            case TenseType.Present:
                                tensePart = spanish ? "Presente" : Tools.GetText("paradigms", "subjunctive.present");
                                break;
                            case TenseType.Imperfect:
                                tensePart = spanish ? "Imperfecto (-ra)" : Tools.GetText("paradigms", "subjunctive.imperfect");
                                break;
                            case TenseType.ImperfectAlt:
                                tensePart = spanish ? "Imperfecto (-se)" : Tools.GetText("paradigms", "subjunctive.imperfectAlt");
                                break;
                            case TenseType.Future:
                                tensePart = spanish ? "Futuro" : Tools.GetText("paradigms", "subjunctive.future");
                                break;
                        }
                    }
                    // Every subjunctive tense shares a single mood label, and only the tense label
                    // varies.
                    return (tensePart, spanish ? "Subjuntivo" : Tools.GetText("paradigms", "subjunctive"));
                }
                else
                {
                    // A mood outside the four handled ones gives both parts as null rather than
                    // throwing, unlike ResolveName.
                    return (null, null);
                }
            }
        }

        /// <summary>
        /// Each case returns directly. A combination that no switch case catches falls through to
        /// the exception at the end. In Spanish the fullName argument is ignored, and the literal
        /// strings are the same for both name forms.
        /// </summary>
        private static string ResolveName(bool spanish, MoodType mood, TenseType tense, bool isPerfect, bool fullName)
        {
            if (mood == MoodType.Imperative)
            {
                // Any tense other than Negative, including None, gives the plain imperative name.
                if (spanish) return tense == TenseType.Negative ? "Imperativo negativo" : "Imperativo";
                return tense == TenseType.Negative ? Tools.GetText("paradigms", "imperative.negative") : Tools.GetText("paradigms", "imperative");
            }
            else if (mood == MoodType.Indicative)
            {
                if (isPerfect)
                {
                    switch (tense)
                    {
                        case TenseType.Present:
                            // The full Spanish labels add a parenthesized alternative tense name,
                            // unlike the shorter labels in ResolveTenseAndMoodNames.
                            if (spanish) return "Pretérito perfecto (Antepresente)";
                            return Tools.GetText("paradigms", "indicative.present.perfect.full");
                        case TenseType.Preterite:
                            if (spanish) return "Pretérito anterior (Antepretérito)";
                            return Tools.GetText("paradigms", "indicative.preterite.perfect.full");
                        case TenseType.Past:
                            if (spanish) return "Pretérito pluscuamperfecto (Antecopretérito)";
                            return Tools.GetText("paradigms", "indicative.past.perfect.full");
                        case TenseType.Conditional:
                            if (spanish) return "Condicional perfecto (Antepospretérito)";
                            return Tools.GetText("paradigms", "indicative.conditional.perfect.full");
                        case TenseType.Future:
                            if (spanish) return "Futuro perfecto (Antefuturo)";
                            return Tools.GetText("paradigms", "indicative.future.perfect.full");
                    }
                }
                else
                {
                    // Non-perfect indicative names do not depend on fullName, so ShortenedName and
                    // FullName return the same text here.
                    switch (tense)
                    {
                        case TenseType.Present:
                            if (spanish) return "Presente";
                            return Tools.GetText("paradigms", "indicative.present.full");
                        case TenseType.Preterite:
                            if (spanish) return "Pretérito indefinido";
                            return Tools.GetText("paradigms", "indicative.preterite.full");
                        case TenseType.Imperfect:
                            if (spanish) return "Pretérito imperfecto";
                            return Tools.GetText("paradigms", "indicative.imperfect.full");
                        case TenseType.Conditional:
                            if (spanish) return "Condicional (Pospretérito)";
                            return Tools.GetText("paradigms", "indicative.conditional.full");
                        case TenseType.Future:
                            if (spanish) return "Futuro";
                            return Tools.GetText("paradigms", "indicative.future.full");
                    }
                }
            }
            else if (mood == MoodType.Subjunctive)
            {
                if (isPerfect)
                {
                    switch (tense)
                    {
                        case TenseType.Present:
                            if (spanish) return "Pretérito perfecto de subjuntivo";
                            // Only this case, the next two, and the two non-Spanish imperfect
                            // subjunctive cases below choose between ".full" and ".shortened" text
                            // keys.
                            return fullName ? Tools.GetText("paradigms", "subjunctive.present.perfect.full") : Tools.GetText("paradigms", "subjunctive.present.perfect.shortened");
                        case TenseType.Past:
                            if (spanish) return "Pluscuamperfecto de subjuntivo";
                            return fullName ? Tools.GetText("paradigms", "subjunctive.past.perfect.full") : Tools.GetText("paradigms", "subjunctive.past.perfect.shortened");
                        case TenseType.Future:
                            if (spanish) return "Futuro perfecto de subjuntivo";
                            return fullName ? Tools.GetText("paradigms", "subjunctive.future.perfect.full") : Tools.GetText("paradigms", "subjunctive.future.perfect.shortened");
                    }
                }
                else
                {
                    switch (tense)
                    {
                        case TenseType.Present:
                            if (spanish) return "Presente de subjuntivo";
                            // Present and future subjunctive always use the ".full" key, so their
                            // shortened and full names are identical.
                            return Tools.GetText("paradigms", "subjunctive.present.full");
                        case TenseType.Imperfect:
                            if (spanish) return "Imperfecto de subjuntivo (-ra)";
                            return fullName ? Tools.GetText("paradigms", "subjunctive.imperfect.full") : Tools.GetText("paradigms", "subjunctive.imperfect.shortened");
                        case TenseType.ImperfectAlt:
                            if (spanish) return "Imperfecto de subjuntivo (-se)";
                            return fullName ? Tools.GetText("paradigms", "subjunctive.imperfectAlt.full") : Tools.GetText("paradigms", "subjunctive.imperfectAlt.shortened");
                        case TenseType.Future:
                            if (spanish) return "Futuro de subjuntivo";
                            return Tools.GetText("paradigms", "subjunctive.future.full");
                    }
                }
            }
            else if (mood == MoodType.Progressive)
            {
                // isPerfect is not checked here, so a progressive perfect request returns the same
                // name as the non-perfect one.
                switch (tense)
                {
                    case TenseType.Present:
                        if (spanish) return "Presente progresivo";
                        return Tools.GetText("paradigms", "progressive.present.full");
                    case TenseType.Preterite:
                        if (spanish) return "Pretérito indefinido progresivo";
                        return Tools.GetText("paradigms", "progressive.preterite.full");
                    case TenseType.Imperfect:
                        if (spanish) return "Pretérito imperfecto progresivo";
                        return Tools.GetText("paradigms", "progressive.imperfect.full");
                    case TenseType.Conditional:
                        if (spanish) return "Condicional (Pospretérito) progresivo";
                        return Tools.GetText("paradigms", "progressive.conditional.full");
                    case TenseType.Future:
                        if (spanish) return "Futuro progresivo";
                        return Tools.GetText("paradigms", "progressive.future.full");
                }
            }
            // Reached when a tense has no case in its mood's switch or the mood is unhandled, for
            // example Indicative+Imperfect+perfect or Subjunctive+Preterite. The message lists all
            // three inputs.
            throw new Exception("Incorrect paradigm! Mood: " + mood.ToString() + ", tense: " + tense.ToString() + ", perfect: " + isPerfect.ToString());
        }
    }
}
