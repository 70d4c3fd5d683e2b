/*
 * Shows one verb's conjugation profile as a fragment in the root view model's content frame, with
 * three mood tabs above a sectioned list. OnCreateView inflates the layout, builds the tabs from
 * ViewModel.MoodTitles, and wires the swipe controller and theme handler. OnStart builds a fresh
 * adapter and layout manager and scrolls to the current verb's section. OnResume configures the
 * action bar. Selecting a tab writes ViewModel.SelectedSegment and refreshes the list. A swipe
 * button toggles a row's exclusion. OnDestroyView detaches handlers and Dispose releases the
 * native wrappers.
 */
using System;
using System.Globalization;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using Google.Android.Material.Tabs;
using MvvmCross.Commands;
using MvvmCross.Plugin.Color.Platforms.Android;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;
using static TorriVo.Core.Lang;
using static TorriVo.Core.ViewModels.VerbProfileViewModel;

namespace TorriVo.Droid
{
    [MvxFragmentPresentation(
        typeof(RootViewModel),
        Resource.Id.content_frame,
        AddToBackStack = true)]
    public class VerbProfileView : MvxFragment<VerbProfileViewModel>
    {
        private RecyclerView _recyclerView;
        private VerbProfileRecyclerViewAdapter _adapter;
        private TabLayout _tabs;
        private LinearLayoutManager _linearLayoutManager;
        private SwipeController _swipeController;

        private ActionBar ActionBar => ((AppCompatActivity) Activity).SupportActionBar;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            View view = this.BindingInflate(Resource.Layout.main_verb_profile, null);
            HasOptionsMenu = true;

            _tabs = view.FindViewById<TabLayout>(Resource.Id.tabLayout);
            
            // When the UI language equals Ru the tabs scroll horizontally; otherwise they share a
            // fixed width.
            if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == Ru)
            {
                _tabs.TabMode = TabLayout.ModeScrollable;
            }
            else
            {
                _tabs.TabMode = TabLayout.ModeFixed;
            }
            
            // Tabs are added in index order 0, 1, 2, and that index is cast to Selection in
            // OnTabSelected and ScrollToVerb, so reordering them breaks that mapping. MoodTitles
            // needs at least three entries.
            TabLayout.Tab pretTab = _tabs.NewTab();
            pretTab.SetText(ViewModel.MoodTitles[0]);
            _tabs.AddTab(pretTab);            

            TabLayout.Tab subjTab = _tabs.NewTab();
            subjTab.SetText(ViewModel.MoodTitles[1]);
            _tabs.AddTab(subjTab);

            TabLayout.Tab impTab = _tabs.NewTab();
            impTab.SetText(ViewModel.MoodTitles[2]);
            _tabs.AddTab(impTab);

            _recyclerView = view.FindViewById<RecyclerView>(Resource.Id.clientList);
            // Once per view, so a restart adds no second decoration, touch helper or handler.
            SetupSwipeController();
            // Adding the first tab selects it, so subscribing only after all tabs exist keeps that
            // selection from overwriting ViewModel.SelectedSegment with 0.
            _tabs.TabSelected += OnTabSelected;
            UpdateStyle();
            ViewModel.Theme.StyleChanged += OnThemeStyleChanged;

            return view;
        }

        public override void OnStart()
        {
            base.OnStart();
            // Runs on every start, so each restart replaces the adapter and layout manager on the
            // RecyclerView; ScrollToVerb below needs both of them set.
            _adapter = new VerbProfileRecyclerViewAdapter(ViewModel);
            _adapter.OnItemClicked += OnConjugationSelected;
            _linearLayoutManager = new LinearLayoutManager(Activity) {Orientation = LinearLayoutManager.Vertical};
            _recyclerView.SetAdapter(_adapter);
            _recyclerView.SetLayoutManager(_linearLayoutManager);

            ScrollToVerb();
        }

        public override void OnResume()
        {
            base.OnResume();
            ActionBar.Title = ViewModel.Title;
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            ActionBar.SetShowHideAnimationEnabled(false);
            ActionBar.Show();
        }

        [Obsolete]
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The Up arrow pops the back stack, which works because the presentation attribute
            // adds this fragment to it; other items go to the base handler.
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    Activity.SupportFragmentManager.PopBackStack();
                    break;
                default:
                    return base.OnOptionsItemSelected(item);
            }

            return true;
        }

        private void UpdateStyle()
        {
            _tabs.SetBackgroundColor(ViewModel.Theme.Background.ToNativeColor());
            _tabs.SetSelectedTabIndicatorColor(ViewModel.Theme.Active.ToNativeColor().ToArgb());
            _tabs.SetTabTextColors(ViewModel.Theme.TableText.ToNativeColor(), ViewModel.Theme.Active.ToNativeColor());
        }
        
        private void OnThemeStyleChanged(ThemeStyle style)
        {
            UpdateStyle();
        }

        private void OnTabSelected(object sender, TabLayout.TabSelectedEventArgs e)
        {
            // Tab position 0..2 becomes the Selection value. The null check covers a tab event
            // arriving before OnStart has created the adapter.
            ViewModel.SelectedSegment = (Selection) e.Tab.Position;
            _adapter?.NotifyDataSetChanged();
        }
        
        private void OnConjugationSelected(object sender, SectionedRecyclerViewAdapter.ItemClickedEventArgs e)
        {
            // Turns the clicked index path back into the view model's row object and hands it to
            // the selection command.
            object item = _adapter.GetItem(e.IndexPath);
            ViewModel.OnCellSelectionCommand.Execute(item);
        }

        private void ScrollToVerb()
        {
            // The handler is detached while the stored tab is restored, so the restore neither
            // rewrites SelectedSegment nor triggers a second refresh.
            _tabs.TabSelected -= OnTabSelected;
            _tabs.SelectTab(_tabs.GetTabAt((int) ViewModel.SelectedSegment));
            _tabs.TabSelected += OnTabSelected;

            int sectionIndex = ViewModel.FindCurrentVerbSection();
            // A negative index, an index past the last section or an empty section leaves the
            // scroll position unchanged.
            if (sectionIndex > -1 && 
                sectionIndex < _adapter.NumbersOfSections() && 
                _adapter.RowsInSection(sectionIndex) > 0)
            {
                // The flat position is the sum of the row counts of all earlier sections; for
                // example, sections with 5 and 7 rows and sectionIndex 2 give position 12, and
                // offset 0 puts that row at the top.
                int position = 0;
                for (int section = 0; section < sectionIndex; section++)
                {
                    position += _adapter.RowsInSection(section);
                }
                _linearLayoutManager.ScrollToPositionWithOffset(position, 0);
            }
        }
        
        private void SetupSwipeController()
        {
            // Only verb rows that report CanBeSwiped can be swiped; every other holder gets an
            // empty restore label.
            Func<RecyclerView.ViewHolder, bool> canBeSwiped = viewHolder => viewHolder is VerbProfileRecyclerViewAdapter.VerbViewHolder verbViewHolder && verbViewHolder.CanBeSwiped;
            Func<RecyclerView.ViewHolder, string> restoreLabel =
                viewHolder => viewHolder is VerbProfileRecyclerViewAdapter.VerbViewHolder verbViewHolder ? verbViewHolder.ExcludeRestoreLabel : string.Empty;
            _swipeController = new SwipeController(_recyclerView, canBeSwiped, restoreLabel, ViewModel.Theme);
            _swipeController.ButtonPressed += OnExcludeButtonPressed;
            // The decoration and the touch helper share one controller, so the drawn button and
            // the swipe gesture stay in sync.
            _recyclerView.AddItemDecoration(new SwipeController.ButtonDecoration(_swipeController));
            ItemTouchHelper itemTouchHelper = new ItemTouchHelper(_swipeController);
            itemTouchHelper.AttachToRecyclerView(_recyclerView);
        }
        
        private void OnExcludeButtonPressed(object sender, int position)
        {
            // The controller reports a flat adapter position, which is mapped back to an index
            // path. Only cells that allow exclusion toggle, so a second press restores the row.
            SectionedRecyclerViewAdapter.IndexPath indexPath = _adapter.GetIndexPathWithPosition(position);
            if (_adapter.GetItem(indexPath) is VerbProfileCellViewModel cellViewModel
                && cellViewModel.CanBeExcluded)
                cellViewModel.IsExcluded = !cellViewModel.IsExcluded;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // The theme and controller can outlive this view, so their handlers are removed to
            // stop callbacks into a destroyed view.
            _tabs.TabSelected -= OnTabSelected;
            ViewModel.Theme.StyleChanged -= OnThemeStyleChanged;
            if (_swipeController != null)
            {
                _swipeController.ButtonPressed -= OnExcludeButtonPressed;
            }

            if (_adapter != null)
            {
                _adapter.OnItemClicked -= OnConjugationSelected;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _recyclerView?.Dispose();
                _adapter?.Dispose();
                _tabs?.Dispose();
                _linearLayoutManager?.Dispose();
                _swipeController?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
