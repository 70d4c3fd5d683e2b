/*
 * SQLite-mapped verb row plus derived data: pro status by rank, a lazily chosen translation,
 * gerund and participle regularity worked out from the spelling, and conjugations attached after
 * loading. State creates the verbs, sets Irregularity and the translation language, and fills
 * conjugations on demand through AddConjugations, which GetConjugation needs first.
 */
using System.Collections.Generic;
using System.Globalization;
using SQLite;

namespace TorriVo.Core
{
	public class Verb
	{
		/// <summary>
		/// Verbs ranked above this count as pro.
		/// </summary>
		public const int kPaidRank = 250;

		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		[Indexed]
		public int Rank { get; set; }
		public EndingType Ending { get; set; }
		public Reflexive Reflexive { get; set; }
		public string Spanish { get; set; }
		public string English { get; set; }
		public string German { get; set; }
		public string Russian { get; set; }
		public string Gerund { get; set; }
		public string Participle { get; set; }
		public bool GerundIsRegular
		{
			get {
				return GerundRegularity() == RegularityType.Regular;
			}
		}
		public bool ParticipleIsRegular
		{
			get {
				return ParticipleRegularity() == RegularityType.Regular;
			}
		}
		public string RhymeId { get; set; }
		public int RhymeIndex { get; set; }
		public RhymeLength RhymeLength { get; set; }

		[Ignore]
		public Irregularity Irregularity { get; set; }
		[Ignore]
		public bool IsPro
		{
			get { return Rank > kPaidRank; }
		}
		[Ignore]
		public bool NeedsConjugations
		{
			// True until AddConjugations has run.
			get { return _conjugations == null; }
		}
		[Ignore]
		public string NormalizedSpanish
		{
			// Example: "reír" gives "reir".
			get { return Spanish.Replace('í', 'i'); }
		}

		private string _translation = null;
		[Ignore]
		public string Translation
		{
			// Falls back to the UI culture if no language has been set; State sets one for every
			// verb at startup.
			get {
				if (_translation == null)
				{
					SetTranslationLanguage(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
				}

				return _translation;
			}
		}


		public void AddConjugations(List<Conjugation> conjugations)
		{
			// Rebuilds the whole map on each call; a later conjugation with the same mood, tense
			// and perfect flag replaces an earlier one.
			_conjugations = new Dictionary<MoodType, Dictionary<TenseType, Dictionary<bool, Conjugation>>> {
				{ MoodType.Indicative, new Dictionary<TenseType, Dictionary<bool, Conjugation>> {}},
				{ MoodType.Subjunctive, new Dictionary<TenseType, Dictionary<bool, Conjugation>> {}},
				{ MoodType.Imperative, new Dictionary<TenseType, Dictionary<bool, Conjugation>> {}},
				{ MoodType.Progressive, new Dictionary<TenseType, Dictionary<bool, Conjugation>> {}},
			};
			foreach (var conjugation in conjugations)
			{
				if (!_conjugations[conjugation.Mood].ContainsKey(conjugation.Tense))
				{
					_conjugations[conjugation.Mood][conjugation.Tense] = new Dictionary<bool, Conjugation>{};
				}

				_conjugations[conjugation.Mood][conjugation.Tense][conjugation.IsPerfect] = conjugation;
			}
		}

		public Conjugation GetConjugation(MoodType mood, TenseType tense, bool isPerfect)
		{
			// Throws KeyNotFoundException when that combination was not loaded, and
			// NullReferenceException before AddConjugations.
			return _conjugations[mood][tense][isPerfect];
		}

		public Conjugation GetConjugation(Paradigm paradigm)
		{
			return GetConjugation(paradigm.Mood, paradigm.Tense, paradigm.IsPerfect);
		}

		public RegularityType GerundRegularity()
		{
			// The lemma drops the ending, and "se" too for an always-reflexive verb. Examples:
			// "leer" gives "le", so "leyendo" is Orthography; "poder" gives "pod", so "pudiendo" is
			// Irregular; "tenderse" gives "tend".
			var lemma = Spanish.Substring(0, Spanish.Length - (Reflexive == Reflexive.Always ? 4 : 2));

			// We accept strings like "tendiéndose" as valid spellings of "tenderse".
			if (this.Reflexive == Reflexive.Always)
			{
				bool isRegular =
					(Ending == EndingType.Ar && Gerund == lemma + "ándose") ||
					((Ending == EndingType.Er || Ending == EndingType.Ir) && Gerund == lemma + "iéndose");
				if (isRegular) return RegularityType.Regular;

				if ((Ending == EndingType.Er || Ending == EndingType.Ir) && Gerund == lemma + "yendo")
				{
					return RegularityType.Orthography;
				}
			}
			else
			{
				// "poder" → "pudiendo"
				var isRegular =
					(Ending == EndingType.Ar && Gerund == lemma + "ando") ||
					((Ending == EndingType.Er || Ending == EndingType.Ir) && Gerund == lemma + "iendo");
				if (isRegular) return RegularityType.Regular;

				if (Ending == EndingType.Er || Ending == EndingType.Ir)
				{
					if (Gerund == lemma + "yendo")
					{
						return RegularityType.Orthography;
					}
				}
			}

			return RegularityType.Irregular;
		}

		public RegularityType ParticipleRegularity()
		{
			// Spanish needs at least 2 characters, or 4 for always-reflexive verbs, or Substring
			// throws. Example: "leer" gives "le", so "leído" is Orthography.
			var lemma = Spanish.Substring(0, Spanish.Length - (Reflexive == Reflexive.Always ? 4 : 2));

			// "crear" → "creado"
			var isRegular =
				(Ending == EndingType.Ar && Participle == lemma + "ado") ||
				((Ending == EndingType.Er || Ending == EndingType.Ir) && Participle == lemma + "ido");
			if (isRegular) return RegularityType.Regular;

			if (Ending == EndingType.Er || Ending == EndingType.Ir)
			{
				if (Participle == lemma + "ído")
				{
					return RegularityType.Orthography;
				}
			}

			return RegularityType.Irregular;
		}

		public bool IsRegular(Paradigm paradigm, PronounType pronoun)
		{
			// A verb without an irregularity row counts as regular in every form.
			if (Irregularity == null) return true;
			return (Irregularity.RegularityForParadigm(paradigm).RegularityForPronoun(pronoun) == RegularityType.Regular);
		}

		/// <summary>
		/// Any language other than German or Russian, including null, selects English.
		/// </summary>
		public void SetTranslationLanguage(string language) {
			if (language == Lang.De)
			{
				_translation = German;
			}
			else if (language == Lang.Ru)
			{
				_translation = Russian;
			}
			else
			{
				_translation = English;
			}
		}

		public override string ToString()
		{
			return Spanish;
		}


		// MARK:- Private

		private Dictionary<MoodType, Dictionary<TenseType, Dictionary<bool, Conjugation>>> _conjugations;
	}
}
