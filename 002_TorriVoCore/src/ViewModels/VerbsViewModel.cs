/*
 * The verb list tab. UpdateVerbList takes State's verbs, filters them by search text and then by
 * enabled scope, and groups the rest into sections, either alphabetically or in blocks of one
 * hundred by rank, refilling SectionIndexTitles as it goes. Changing the search or the scope,
 * switching the sort, and the view appearing each rebuild the list. Selecting a verb opens its
 * profile, or the Pro tab for a Pro verb when the Pro version is not active. Enable toggles write
 * to State without rebuilding.
 */
using System;
using System.Drawing;
using Color = System.Drawing.Color;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MvvmCross.Navigation;

namespace TorriVo.Core.ViewModels
{
	public class VerbsViewModel : TabViewModel, ITableViewModel, IThemedViewModel
	{
		public static readonly string Id = "tab_verbs";

		// MARK: Instance variables

		private List<SectionViewModel> _sections;
		private bool _sortAlphabetically;
		private string _sortTitle;
		private string _searchFilter;
		private Scope _selectedScope;
		private readonly State _state;
		private readonly IMvxNavigationService _navigationService;

		// MARK: Public properties

		public MvxCommand<object> OnCellSelectionCommand { get; }
		public MvxCommand SwitchSortingCommand { get; }

		public List<string> Scopes { get; }
		public List<string> SectionIndexTitles { get; private set; }

		public List<SectionViewModel> Sections
		{
			get { return _sections; }
			set { SetProperty(ref _sections, value); }
		}

		public enum Scope { All, Enabled, Disabled }

		public bool SortAlphabetically
		{
			get { return _sortAlphabetically; }
			// Setting this does not rebuild the list; SwitchSorting calls UpdateVerbList after
			// changing it.
			set { SetProperty(ref _sortAlphabetically, value); }
		}

		public string SortTitle
		{
			get { return _sortTitle ?? string.Empty; }
			set { SetProperty(ref _sortTitle, value); }
		}

		public string SearchFilter
		{
			get { return _searchFilter ?? string.Empty; }
			set
			{
				SetProperty(ref _searchFilter, value);
				UpdateVerbList();
			}
		}

		public Scope SelectedScope
		{
			get { return _selectedScope; }
			set
			{
				SetProperty(ref _selectedScope, value);
				UpdateVerbList();
			}
		}

		/// <summary>
		/// Starts as (-1, -1), outside any valid index.
		/// </summary>
		public (int SectionIndex, int RowIndex) LastViewedVerbPath { get; set; }

		public bool IsProVersion => _state.IsProVersion;
		public bool IsEditing { get; set; }

		// MARK: Public methods

		public VerbsViewModel(State state, Theme theme, IMvxNavigationService navigationService) : base(Id, theme)
		{
			OnCellSelectionCommand = new MvxCommand<object>(OnCellSelection);
			SwitchSortingCommand = new MvxCommand(SwitchSorting);

			_state = state;
			_navigationService = navigationService;

			_sortAlphabetically = false;
			SortTitle = Tools.GetText(this, "sort.rank");

			LastViewedVerbPath = (-1, -1);

			// Listed in the same order as the Scope values All, Enabled and Disabled.
			Scopes = new List<string>()
			{
				Tools.GetText(this, "search.all"),
				Tools.GetText(this, "search.enabled"),
				Tools.GetText(this, "search.disabled")
			};
		}

		// MARK: Lifecycle

		public override void ViewAppearing()
		{
			base.ViewAppearing();

			// Clearing a non-empty filter already rebuilds the list through the setter, so in that
			// case the list is built twice, and otherwise once.
			if (!string.IsNullOrEmpty(SearchFilter))
				SearchFilter = string.Empty;
			
			UpdateVerbList();
		}

		public bool VerbIsEnabled(Verb verb)
		{
			return _state.VerbIsEnabled(verb);
		}

		/// <summary>
		/// Sets 'enabled' flag to 'disabled' and vice versa
		/// </summary>
		public void EnableAndDisable(List<(int SectionIndex, int RowIndex)> selectedRows)
		{
			// reverse all IsEnabled
			foreach (var v in selectedRows)
			{
				// Indices refer to the current Sections, and the list is not rebuilt here. A row
				// given twice is toggled back to its first state.
				var verb = Sections[v.SectionIndex].Items[v.RowIndex] as Verb;
				var isEnabled = _state.VerbIsEnabled(verb);
				_state.EnableVerb(verb, !isEnabled);
				
				Dlog.Info($"{verb.Spanish}: from {isEnabled} to {!isEnabled}");
			}
		}
		
		public void UpdateVerbList()
		{
			var verbs = _state.SelectVerbs();

			// search
			if (!string.IsNullOrEmpty(SearchFilter))
			{
				// Only í in the query is changed to i before matching against NormalizedSpanish
				// and Translation, ignoring case under the current culture.
				var normalizedQuery = SearchFilter.Replace('í', 'i');
				var comparisonType = StringComparison.CurrentCultureIgnoreCase;

				verbs = verbs.Where(item => item.NormalizedSpanish.IndexOf(normalizedQuery, comparisonType) != -1 || item.Translation.IndexOf(normalizedQuery, comparisonType) != -1).ToList();
			}

			// scopes
			if (SelectedScope == Scope.Enabled)
			{
				verbs = verbs.Where(item => _state.VerbIsEnabled(item)).ToList();
			}
			else if (SelectedScope == Scope.Disabled)
			{
				verbs = verbs.Where(item => !_state.VerbIsEnabled(item)).ToList();
			}

			// sorting
			SectionIndexTitles = new List<string>();

			// SectionIndexTitles was just replaced. Whichever builder runs fills it before
			// Sections is assigned.
			if (SortAlphabetically)
			{
				Sections = AlphabeticSections(verbs);
			}
			else
			{
				Sections = RankedSections(verbs);
			}
		}

		// MARK: Private part

		private List<SectionViewModel> AlphabeticSections(List<Verb> verbs)
		{
			// sort
			verbs.Sort((v1, v2) => string.Compare(v1.Spanish, v2.Spanish, System.StringComparison.Ordinal));

			var sections = new List<SectionViewModel>();

			// The ordinal sort above orders by character code, so words starting with ñ or an
			// accented letter come after those starting with z. GroupBy keeps that order, keyed by
			// the uppercased first letter.
			var verbGroups = verbs.GroupBy(v => v.Spanish[0].ToString().ToUpper());
			
			foreach (var group in verbGroups)
			{
				SectionIndexTitles.Add(group.Key);

				var section = new SectionViewModel(group.Key, null);
				section.Items.AddRange(group);
				sections.Add(section);
			}

			return sections;
		}

		private List<SectionViewModel> RankedSections(List<Verb> verbs)
		{
			// sort
			verbs.Sort((v1, v2) => v1.Rank.CompareTo(v2.Rank));

			var sections = new List<SectionViewModel>();

			var verbGroups = verbs.GroupBy(v => 
			{
				// Example: rank 250 gives 249 / 100f = 2.49, cut to 2, so lowValue is 200 and the
				// key is "201–300". Rank 100 gives 0 and the key "1–100".
				var lowValue = ((int)((v.Rank - 1) / 100f)) * 100;
				return (lowValue + 1).ToString() + "–" + (lowValue + 100).ToString();
			});

			foreach (var group in verbGroups)
			{
				// One index title a section, its block's number: "3" for "201–300".
				SectionIndexTitles.Add(((int)((group.First().Rank - 1) / 100f) + 1).ToString());

				var section = new SectionViewModel(group.Key, null);
				section.Items.AddRange(group);
				sections.Add(section);
			}
			
			return sections;
		}

		/// <summary>
		/// Toggles between the two orders, updates the title shown for the active one, then
		/// rebuilds the list.
		/// </summary>
		void SwitchSorting()
		{
			if (SortAlphabetically)
			{
				SortAlphabetically = false;
				SortTitle = Tools.GetText(this, "sort.rank");
			}
			else
			{
				SortAlphabetically = true;
				SortTitle = Tools.GetText(this, "sort.az");
			}
			
			UpdateVerbList();
		}

		private void OnCellSelection(object cellViewModel)
		{
			if (cellViewModel is Verb v)
			{
				// The Pro check comes first, so a locked verb opens the Pro tab even in edit mode.
				if (v.IsPro && !_state.IsProVersion)
				{
					var hint = new ActivateTabHint(typeof(ProViewModel));
					_navigationService.ChangePresentation(hint);
					return;
				}

				if (!IsEditing)
				{
					// Passing this type makes VerbProfileViewModel start on the indicative segment
					// instead of the queue's current mood.
					var parameter = new VerbProfileNavigationParameter(v, GetType());
					_navigationService.Navigate<VerbProfileViewModel, VerbProfileNavigationParameter>(parameter);
				}
			}
			else
			{
				Dlog.Error("Wrong cell view model, must be `Verb`");
			}
		}

		public string GetEnableDisableLabel(Verb verb)
		{
			// The label names the action a tap would take: disable for an enabled verb, enable
			// otherwise.
			if (_state.VerbIsEnabled(verb))
				return Tools.GetText(this, "rowActions.disable");

			return Tools.GetText(this, "rowActions.enable");
		}

		public void DisableOrEnableVerb(Verb verb)
		{
			// Sections are not rebuilt, so scope filters reflect the change only at the next
			// UpdateVerbList.
			_state.EnableVerb(verb, !_state.VerbIsEnabled(verb));
		}
	}
}
