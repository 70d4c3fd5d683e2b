/*
 * Lists verbs in a searchable, sortable recycler view, where each verb can be opened or swiped to
 * enable or disable it. OnCreateView inflates the layout, installs the swipe controller and
 * subscribes to view-model changes. OnStart builds a new adapter for the list, and every
 * view-model property change redraws the whole list. The options menu passes the search text, sort
 * order and enabled/disabled scope to the view model and keeps its check marks in line. The list's
 * scroll state is saved in OnPause and restored in OnResume.
 */
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;
using System.ComponentModel;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using MvvmCross.ViewModels;
using Android.Content;
using System;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;
using MvvmCross.Plugin.Color;
using Android.Views.InputMethods;
using static TorriVo.Droid.SectionedRecyclerViewAdapter;
using Android.Graphics;
using Google.Android.Material.Slider;
using MvvmCross.Converters;
using Exception = System.Exception;

namespace TorriVo.Droid
{
    [MvxFragmentPresentation(ActivityHostViewModelType = typeof(RootViewModel), FragmentContentId = Resource.Id.inner_content_frame, AddToBackStack = true, IsCacheableFragment = false)]
    public class VerbsView : MvxFragment<VerbsViewModel>
    {
        private SearchView? _searchView;
        private IMenu? _menu;

        private RecyclerView? _recyclerView;
        /// <summary>
        /// Layout manager state saved in OnPause and restored on the next OnResume, so the scroll
        /// position survives leaving and returning.
        /// </summary>
        private IParcelable? _recyclerViewState;
        private VerbRecyclerViewAdapter? _adapter;

        private SwipeController? _swipeController;

        /// <summary>
        /// Casts the host activity to the app's root activity to reach its support action bar.
        /// </summary>
        private ActionBar ActionBar => ((AppCompatActivity)(RootView)Activity!).SupportActionBar!;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.view_verbs, null);

            // Opts into the options-menu callbacks, so OnCreateOptionsMenu and
            // OnOptionsItemSelected are called for this fragment.
            HasOptionsMenu = true;

            _recyclerView = view.FindViewById<RecyclerView>(Resource.Id.verbRecyclerView);
            // Once per view, so a restart adds no second decoration, touch helper or handler.
            SetupSwipeController();

            var set = this.CreateBindingSet<VerbsView, VerbsViewModel>();
            var converter = new MvxNativeColorValueConverter();
            set.Bind(view).For(v => v.BindBackgroundColor()).To(vm => vm.Theme.FooterHeaderBackground).WithConversion(converter);
            set.Apply();

            // Removed in OnDestroyView.
            ViewModel.PropertyChanged += OnPropertyChanged;

            return view;
        }

        public override void OnStart()
        {
            base.OnStart();

            // The adapter is created on every start, not once per view. The handler removed in
            // OnDestroyView belongs to the latest one.
            _adapter = new VerbRecyclerViewAdapter(ViewModel!);
            _adapter.OnItemClicked += OnVerbSelected;

            _recyclerView!.SetAdapter(_adapter);
            _recyclerView.SetLayoutManager(new LinearLayoutManager(Activity) { Orientation = LinearLayoutManager.Vertical } );
        }

        public override void OnResume()
        {
            base.OnResume();
            ActionBar!.Title = ViewModel!.TabName;
            // Shows the action bar without animation and with no Up arrow on this list;
            // RhymesView's OnResume hides it.
            ActionBar!.SetDisplayHomeAsUpEnabled(false);
            ActionBar!.SetShowHideAnimationEnabled(false);       
            ActionBar!.Show();

            // Restores scroll state only when an earlier OnPause has saved one.
            if (_recyclerViewState != null)
            {
                _recyclerView?.GetLayoutManager()?.OnRestoreInstanceState(_recyclerViewState);
            }
        }

        public override void OnPause()
        {
            base.OnPause();

            // Scroll state is saved before the screen is left, and the soft keyboard is dismissed
            // at the same time.
            _recyclerViewState = _recyclerView?.GetLayoutManager()?.OnSaveInstanceState();

            var inputManager = (InputMethodManager) Context?.GetSystemService(Context.InputMethodService)!;
            inputManager.HideSoftInputFromWindow(View?.WindowToken, HideSoftInputFlags.None);
        }

        private void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Any property change, whatever its name, refreshes every row rather than only the
            // affected ones.
            _adapter?.NotifyDataSetChanged();
        }

        private void OnVerbSelected(object? sender, ItemClickedEventArgs e)
        {
            // GetVerb can return null for a position that does not hold a verb. Only a real verb
            // runs the selection command.
            var verb = _adapter!.GetVerb(e.IndexPath);
            if (verb != null)
            {
                ViewModel.OnCellSelectionCommand.Execute(verb);
            }
        }

        private void SetupSwipeController()
        {
            // Only verb rows can be swiped. The swipe button's label comes from the view model for
            // that verb, and any other holder gets an empty label.
            _swipeController = new SwipeController(_recyclerView!,
                viewHolder => viewHolder is VerbRecyclerViewAdapter.VerbViewHolder,
                viewHolder => {
                    if (viewHolder is VerbRecyclerViewAdapter.VerbViewHolder verbViewHolder)
                    {
                        return ViewModel.GetEnableDisableLabel(verbViewHolder.Verb!);
                    }

                    return string.Empty;
                },
                ViewModel.Theme);
            _swipeController.ButtonPressed += OnDisableOrEnableButtonPressed;
            // The decoration and the touch helper share one controller.
            _recyclerView!.AddItemDecoration(new SwipeController.ButtonDecoration(_swipeController));

            var itemTouchHelper = new ItemTouchHelper(_swipeController);
            itemTouchHelper.AttachToRecyclerView(_recyclerView);
        }

        private void OnDisableOrEnableButtonPressed(object? sender, int position)
        {
            // Maps the flat adapter position to a section and item, and acts only when that item
            // is a Verb.
            var indexPath = _adapter!.GetIndexPathWithPosition(position);
            if (_adapter!.GetItem(indexPath) is Verb verb)
            {
                ViewModel.DisableOrEnableVerb(verb);

                // Only a holder currently bound at that position is redrawn with the verb's new
                // enabled state; no full list reload happens here.
                if (_recyclerView!.FindViewHolderForAdapterPosition(position) is VerbRecyclerViewAdapter.VerbViewHolder verbViewHolder)
                { 
                    var verbIsEnabled = ViewModel.VerbIsEnabled(verb);
                    verbViewHolder.SetVerb(verb, verbIsEnabled);
                }
            }
        }

        [Obsolete]
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            _menu = menu;

            // The search and sorting menus are inflated into the same menu, search first.
            inflater.Inflate(Resource.Menu.toolbar_verbs, _menu);

            var searchViewItem = _menu.FindItem(Resource.Id.action_search)!;
            _searchView = (SearchView) searchViewItem.ActionView!;
            _searchView.QueryTextChange += OnSearchQueryTextChange;

            inflater.Inflate(Resource.Menu.toolbar_sorting, _menu);
            // Group dividers are available only from API 28 (Android P); older devices show the
            // groups without them.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.P)
            {
                _menu.SetGroupDividerEnabled(true);
            }
    
            // Titles come from the view model's text lookup and replace those from the menu
            // resources.
            _menu.FindItem(Resource.Id.action_sort_rank)!.SetTitle(ViewModel!.GetText("sort.rank"));
            _menu.FindItem(Resource.Id.action_sort_az)!.SetTitle(ViewModel.GetText("sort.az"));
            _menu.FindItem(Resource.Id.action_search_all)!.SetTitle(ViewModel.GetText("search.all"));
            _menu.FindItem(Resource.Id.action_search_enabled)!.SetTitle(ViewModel.GetText("search.enabled"));
            _menu.FindItem(Resource.Id.action_search_disabled)!.SetTitle(ViewModel.GetText("search.disabled"));

            // Sets the initial check marks from the current sort order and scope.
            UpdateMenuItems();
        }

        [Obsolete]
        public override void OnDestroyOptionsMenu()
        {
            base.OnDestroyOptionsMenu();
            // Pairs with the subscription made in OnCreateOptionsMenu.
            _searchView!.QueryTextChange -= OnSearchQueryTextChange;
        }

        private void OnSearchQueryTextChange(object? sender, SearchView.QueryTextChangeEventArgs e)
        {
            // Each change passes the full current query text to the view model.
            ViewModel!.SearchFilter = e.NewText;
        }

        [Obsolete]
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Sort choices set the flag and then call UpdateVerbList. Scope choices only set
                // SelectedScope.
                case Resource.Id.action_sort_rank:
                    ViewModel!.SortAlphabetically = false;
                    ViewModel.UpdateVerbList();
                    break;
                case Resource.Id.action_sort_az:
                    ViewModel!.SortAlphabetically = true;
                    ViewModel.UpdateVerbList();
                    break;
                case Resource.Id.action_search_all:
                    ViewModel!.SelectedScope = VerbsViewModel.Scope.All;
                    break;
                case Resource.Id.action_search_enabled:
                    ViewModel!.SelectedScope = VerbsViewModel.Scope.Enabled;
                    break;
                case Resource.Id.action_search_disabled:
                    ViewModel!.SelectedScope = VerbsViewModel.Scope.Disabled;
                    break;
                default:
                    // Other ids, such as Up on a verb profile shown over this list, go on to
                    // their own handlers.
                    return base.OnOptionsItemSelected(item);
            }

            UpdateMenuItems();

            // The items above are handled here, so no other handler receives them.
            return true;
        }

        private void UpdateMenuItems()
        {
            // Rank and A–Z are checked as opposites of the one SortAlphabetically flag.
            _menu!.FindItem(Resource.Id.action_sort_az).SetChecked(ViewModel!.SortAlphabetically);
            _menu!.FindItem(Resource.Id.action_sort_rank).SetChecked(!ViewModel!.SortAlphabetically);

            switch (ViewModel!.SelectedScope)
            {
                case VerbsViewModel.Scope.Enabled: 
                    _menu!.FindItem(Resource.Id.action_search_all).SetChecked(false);
                    _menu!.FindItem(Resource.Id.action_search_enabled).SetChecked(true);
                    _menu!.FindItem(Resource.Id.action_search_disabled).SetChecked(false);
                    break;
                case VerbsViewModel.Scope.Disabled:
                    _menu!.FindItem(Resource.Id.action_search_all).SetChecked(false);
                    _menu!.FindItem(Resource.Id.action_search_enabled).SetChecked(false);
                    _menu!.FindItem(Resource.Id.action_search_disabled).SetChecked(true);
                    break;
                // Covers Scope.All and any other value by checking All alone.
                default:
                    _menu!.FindItem(Resource.Id.action_search_all).SetChecked(true);
                    _menu!.FindItem(Resource.Id.action_search_enabled).SetChecked(false);
                    _menu!.FindItem(Resource.Id.action_search_disabled).SetChecked(false);
                    break;
            }
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            ViewModel.PropertyChanged -= OnPropertyChanged;

            // The null checks cover a view destroyed before OnStart made an adapter.
            if (_adapter != null) 
            {
                _adapter.OnItemClicked -= OnVerbSelected;
            }

            if (_swipeController != null)
            {
                _swipeController.ButtonPressed -= OnDisableOrEnableButtonPressed;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the list, its saved state, the adapter and the swipe controller along
                // with the fragment.
                _recyclerView?.Dispose();
                _recyclerViewState?.Dispose();
                _adapter?.Dispose();
                _swipeController?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
