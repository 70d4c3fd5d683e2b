/*
 * Appearance settings page, shown over the tabs in content_frame and added to the back stack.
 * OnCreateView allows back-stack popping and an options menu. OnStart sets the action bar title
 * and gives the RecyclerView a new adapter that reads the view model's sections through a
 * delegate.
 */
using Android.OS;
using Android.Views;
using TorriVo.Core.ViewModels;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace TorriVo.Droid {
	[MvxFragmentPresentation (ActivityHostViewModelType = typeof (RootViewModel), FragmentContentId = TorriVo.Droid.Resource.Id.content_frame, AddToBackStack = true, IsCacheableFragment = false)]
	public class AppearanceView : TableFragment<AppearanceViewModel> {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            CanPopBackStack = true;
            HasOptionsMenu = true;
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        public override void OnStart() {
            base.OnStart();
            ActionBar.Title = ViewModel.ScreenTitle;
            Adapter = new SectionsRecyclerViewAdapter(ViewModel, () => ViewModel.Sections);
            RecyclerView.SetAdapter(Adapter);
        }
    }
}
