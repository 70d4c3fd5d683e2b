/*
 * Shows every conjugation of one verb in three segments: indicative, subjunctive, and others,
 * which holds the gerund and participle, the imperative and, when enabled, the progressive.
 * Prepare loads the verb's conjugations and picks a starting segment from where navigation came
 * from. Assigning Title or SelectedSegment rebuilds Sections through UpdateTensesList. Selecting a
 * conjugation row speaks its form, and FindCurrentVerbSection locates the form currently due in
 * the queue.
 */
using System;
using System.Drawing;
using Color = System.Drawing.Color;
using System.Collections.Generic;
using System.Drawing;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MvvmCross.Navigation;

namespace TorriVo.Core.ViewModels
{
	/// <summary>
	/// Passed on navigation; PreviousViewModel tells Prepare whether the profile was opened from
	/// the verb list.
	/// </summary>
	public class VerbProfileNavigationParameter
	{
		public Verb Verb { get; }
		public Type PreviousViewModel { get; }

		public VerbProfileNavigationParameter(Verb verb, Type previousViewModel)
		{
			Verb = verb;
			PreviousViewModel = previousViewModel;
		}
	}
	
	public class VerbProfileViewModel : ThemedViewModel<VerbProfileNavigationParameter>, ITableViewModel
	{
		public enum Selection { Indicative, Subjunctive, Others }

		// MARK: Instance variables

		private Selection _selectedSegment;
		private string _title;
		private List<SectionViewModel> _sections;
		private readonly State _state;
		private readonly IPronunciationService _pronunciationService;
		/// <summary>
		/// True when the profile was opened from VerbsViewModel. In that case no queue-based
		/// segment is chosen and FindCurrentVerbSection returns -1.
		/// </summary>
		private bool _navigatedFromVerbs;

		// MARK: Public properties

		public Verb Verb { get; private set; }
		public string[] MoodTitles { get; }

		public Selection SelectedSegment
		{
			get { return _selectedSegment; }
			set
			{
				SetProperty(ref _selectedSegment, value);
				// The list is rebuilt even when the value is unchanged, since SetProperty's result
				// is not checked.
				UpdateTensesList();
			}
		}

		public string Title
		{
			get { return _title; }
			set
			{
				SetProperty(ref _title, value);
				UpdateTensesList();
			}
		}

		public List<SectionViewModel> Sections
		{
			get { return _sections; }
			set { SetProperty(ref _sections, value); }
		}

		public MvxCommand<object> OnCellSelectionCommand { get; }

		/// <summary>
		/// Always true, so Title holds just the Spanish infinitive and the translation shows in its
		/// own row.
		/// </summary>
		private bool UseTranslationRow => true;

		public VerbProfileViewModel(State state, Theme theme, IPronunciationService pronunciationService) : base(theme)
		{
			_state = state;

			_pronunciationService = pronunciationService;

			MoodTitles = new[] { Tools.GetText(this, "moodSwitch.indicative"), Tools.GetText(this, "moodSwitch.subjunctive"), Tools.GetText(this, "moodSwitch.others") };

			OnCellSelectionCommand = new MvxCommand<object>(OnCellSelection);
		}

		// MARK: Lifecycle overrides

		public override void Prepare(VerbProfileNavigationParameter parameter)
		{
		    // Conjugations must be attached before any row reads them. Verb must also be set
		    // before Title, because the Title setter rebuilds Sections from Verb.
		    _state.AddConjugationsToVerb(parameter.Verb);

			Verb = parameter.Verb;
			Title = UseTranslationRow ? $"{Verb.Spanish}" : $"{Verb.Spanish}{" – "}{Verb.Translation}";

		    _navigatedFromVerbs = parameter.PreviousViewModel == typeof(VerbsViewModel);

			if (_navigatedFromVerbs)
            {
                SelectedSegment = Selection.Indicative;
            }
            else
            {
                var queueInfo = Conjugation.PropertiesFromId(_state.Queues.CurrentVerbFormId);

                // When the queue's current form belongs to another verb, the segment stays at its
                // default, Indicative, and the list built by the Title setter stands.
                if (Verb.Id == queueInfo.VerbId)
                {
                    // Example: a current form in the progressive mood opens the Others segment,
                    // where progressive sections appear only if UseProgressiveParadigms is set.
                    if (queueInfo.Mood == MoodType.Subjunctive) SelectedSegment = Selection.Subjunctive;
                    else if (queueInfo.Mood == MoodType.Imperative || queueInfo.Mood == MoodType.Progressive) SelectedSegment = Selection.Others;
                    else SelectedSegment = Selection.Indicative; // default
                }
            }
		}

		// MARK: Public methods

        /// <summary>
        /// Find the section index (=mood) of the current combination
        /// </summary>
        public int FindCurrentVerbSection()
	    {
	        // Section indices include the header section at index 0, so paradigm sections start at
	        // 1, or at 2 in Others, after the impersonal section. The result is -1 when the
	        // profile was opened from the list, has no verb, shows another verb, or has no row
	        // carrying the current form id.
	        if (_navigatedFromVerbs || Verb == null) return -1;

	        var queueInfo = Conjugation.PropertiesFromId(_state.Queues.CurrentVerbFormId);

	        if (Verb.Id == queueInfo.VerbId)
	        {
	            for (int sectionIndex = 0; sectionIndex < Sections.Count; sectionIndex++)
	            {
	                var section = Sections[sectionIndex];
	                foreach (var item in section.Items)
	                {
	                    if (item is VerbProfileCellViewModel verbProfile && verbProfile.VerbFormId == _state.Queues.CurrentVerbFormId)
	                    {
	                        return sectionIndex;
	                    }
	                }
	            }
	        }

	        return -1;
	    }

		// MARK: Private part

		private void UpdateTensesList()
		{
			MoodType mood;
			// Others shows the imperative paradigms; the progressive ones are appended below them
			// when enabled.
			if (SelectedSegment == Selection.Others) mood = MoodType.Imperative;
			else if (SelectedSegment == Selection.Subjunctive) mood = MoodType.Subjunctive;
			else mood = MoodType.Indicative;

			// Example: with three indicative paradigms, the Indicative segment yields four
			// sections, the header plus one for each paradigm.
			var newSections = new List<SectionViewModel>();
			var headerInfoSection = new SectionViewModel(null, Tools.GetText(this, "rowActions.hint"));
			newSections.Add(headerInfoSection);

			// a) translation
			var translationCell = new TranslationCellViewModel(_state, Theme, Verb.Translation);
			headerInfoSection.Items.Add(translationCell);

			// b) switch row for enabling or disabling a verb
			var switchCell = new SwitchCellViewModel(Theme, Tools.GetText(this, "enabledSwitch"), () => _state.VerbIsEnabled(Verb), arg => _state.EnableVerb(Verb, arg));
			headerInfoSection.Items.Add(switchCell);

			if (SelectedSegment == Selection.Others)
			{
				var additionalSection = new SectionViewModel(Tools.GetText(this, "title.impersonal"), null);
				newSections.Add(additionalSection);
				additionalSection.Items.Add(new VerbProfileCellViewModel(_state, Theme, Verb, isGerund: true));
				additionalSection.Items.Add(new VerbProfileCellViewModel(_state, Theme, Verb, isGerund: false));
			}

			var paradigms = Paradigm.ValidParadigms().FindAll(item => item.Mood == mood);

		    if (SelectedSegment == Selection.Others && _state.UseProgressiveParadigms)
		    {
		        var progressiveTenses = Paradigm.ValidParadigms().FindAll(item => item.Mood == MoodType.Progressive);
		        paradigms.AddRange(progressiveTenses);
		    }

			var useVoseo = _state.UseVoseo;

			foreach (var paradigm in paradigms)
			{
				newSections.Add(CreateSection(paradigm, useVoseo));
			}

			// Assigned once at the end, so bound views see a single change carrying the full list.
			Sections = newSections;
		}

		/// <summary>
		/// This order fixes the row order in every paradigm section.
		/// </summary>
		private readonly PronounType[] _pronouns = new PronounType[] { PronounType.Yo, PronounType.Tu, PronounType.El, PronounType.Nosotros, PronounType.Vosotros, PronounType.Ellos };

		private SectionViewModel CreateSection(Paradigm paradigm, bool useVoseo)
		{
			var section = new SectionViewModel(paradigm.FullName(_state.UseSpanishParadigmNames), null);

			foreach (var pronoun in _pronouns)
			{
				// When useVoseo is false the Vosotros row is skipped, leaving five rows; otherwise
				// there are six.
				if (!useVoseo && pronoun == PronounType.Vosotros) continue;

				var verbProfileCell = new VerbProfileCellViewModel(_state, Theme, Verb, paradigm, pronoun);
				section.Items.Add(verbProfileCell);
			}

			return section;
		}

		private void OnCellSelection(object cellViewModel)
		{
			if (cellViewModel is VerbProfileCellViewModel verbProfileCellViewModel)
			{
				if (verbProfileCellViewModel.CanBePronounced && _pronunciationService.CanPronounceSpanish())
				{
					// Both the row and the service are checked before speaking. The speech call is
					// started without waiting for it to finish.
					_pronunciationService.SpeakAsync(verbProfileCellViewModel.ConjugatedVerb, _state.UseVoseo);
				}
			}
		}
	}
}
