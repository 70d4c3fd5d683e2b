/*
 * One row of a verb's profile: a pronoun or form label, the conjugated form, a color set by
 * regularity, and whether the form can be spoken or excluded. Exclusion is kept in State by verb
 * form id. The class raises no property change notifications and reports toggles through
 * ExclusionChanged instead.
 */
using System;
using System.Drawing;
using Color = System.Drawing.Color;
using System.Drawing;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MvvmCross.Navigation;

namespace TorriVo.Core.ViewModels
{
	public class VerbProfileCellViewModel
	{
		private readonly bool _useRegularColor;
		private readonly State _state;

		#region StaticProperties

		public int VerbFormId { get; }
		public string PronounLabel { get; }
		public string ConjugatedVerb { get; }

		#endregion

		#region DynamicProperties

		public Color VerbColor => _useRegularColor ? Theme.Text : Theme.IrregularText;
		public Color PronounColor => Theme.SecondaryText;
		public Color BackgroundColor => Theme.Background;

		public bool CanBePronounced { get; }
		public bool CanBeExcluded { get;}

		public bool IsExcluded
		{
			get
			{
				// A form counts as excluded exactly when its health in State is zero.
				return _state.HealthForVerbForm(VerbFormId).Value == 0u;
			}

			set
			{
				// State is updated before the event fires, so handlers that read IsExcluded or
				// ExcludeRestoreLabel already see the new value.
				_state.ExcludeVerbForm(VerbFormId, value);
				ExclusionChanged?.Invoke(this, value);
			}
		}

		public string ExcludeRestoreLabel
		{
			get
			{
				// Texts are looked up under VerbProfileViewModel's name. The label names the
				// opposite action: restore for an excluded form, exclude otherwise.
				if (IsExcluded)
					return Tools.GetText(nameof(VerbProfileViewModel), "rowActions.restore");
				
				return Tools.GetText(nameof(VerbProfileViewModel), "rowActions.exclude");
			}
		}

		#endregion

		public Theme Theme { get; }

		/// <summary>
		/// Indicator for cell change
		/// </summary>
		public event EventHandler<bool> ExclusionChanged;

		/// <summary>
		/// Constructor for gerund and participle
		/// </summary>
		/// <param name="isGerund">True for gerund, false for participle</param>
		public VerbProfileCellViewModel(State state, Theme theme, Verb verb, bool isGerund)
		{
			_state = state;
			Theme = theme;

			// Gerund and participle rows carry id 0 and cannot be excluded, though they can be
			// pronounced.
			VerbFormId = 0;
			CanBePronounced = true;
			CanBeExcluded = false;

			if (isGerund)
			{
				PronounLabel = _state.UseSpanishParadigmNames ? "Gerundio" : "Gerund";
				ConjugatedVerb = verb.Gerund;
				_useRegularColor = verb.GerundIsRegular;
			}
			else
			{
				PronounLabel = _state.UseSpanishParadigmNames ? "Participio" : "Past participle";
				ConjugatedVerb = verb.Participle;
				_useRegularColor = verb.ParticipleIsRegular;
			}
		}

		/// <summary>
		/// Constructor for standard conjugations
		/// </summary>
		public VerbProfileCellViewModel(State state, Theme theme, Verb verb, Paradigm paradigm, PronounType pronoun)
		{
			_state = state;
			Theme = theme;

			// The id combines verb, paradigm and pronoun, so FindCurrentVerbSection can match it
			// against the queue's current form.
			VerbFormId = Conjugation.ResolveId(verb.Id, paradigm, pronoun);

			PronounLabel = LabelForPerson(pronoun);
			// Only the imperative yo combination has no form. That row shows "-", uses the regular
			// color and offers neither speech nor exclusion.
			CanBePronounced = paradigm.Mood != MoodType.Imperative || pronoun != PronounType.Yo;

			if (CanBePronounced)
			{
				ConjugatedVerb = verb.GetConjugation(paradigm).VerbFormForPronoun(pronoun);
				_useRegularColor = verb.IsRegular(paradigm, pronoun);
				CanBeExcluded = true;
			}
			else
			{
				ConjugatedVerb = "-";
				_useRegularColor = true;
				CanBeExcluded = false;
			}
		}

		internal static string LabelForPerson(PronounType pronoun)
		{
			switch (pronoun)
			{
				case PronounType.Yo: return "yo";
				case PronounType.Tu: return "tú";
				case PronounType.El: return "él/ella/Ud.";
				case PronounType.Nosotros: return "nosotros";
				case PronounType.Vosotros: return "vosotros";
				case PronounType.Ellos: return "ellos/ellas/Uds.";
				// Any pronoun value not listed yields the placeholder "<MISSING>".
				default: return "<MISSING>";
			}
		}
	}
}
