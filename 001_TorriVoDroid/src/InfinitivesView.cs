/*
 * Fragment that shows the infinitives settings as a sectioned list inside the root activity's
 * content frame. It sets the title and builds a fresh adapter on every start.
 */
using Android.App;
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using TorriVo.Core.ViewModels;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace TorriVo.Droid {
	[MvxFragmentPresentation (ActivityHostViewModelType = typeof (RootViewModel), FragmentContentId = TorriVo.Droid.Resource.Id.content_frame, AddToBackStack = true, IsCacheableFragment = false)]
	public class InfinitivesView : TableFragment<InfinitivesViewModel> {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            CanPopBackStack = true;
            HasOptionsMenu = true;
            return base.OnCreateView(inflater, container, savedInstanceState);
        }
        
        public override void OnStart() {
            base.OnStart();
            // The title is set in OnStart here, so it is not set again on a resume that has no
            // start before it.
            ActionBar.Title = ViewModel.ScreenTitle;
            Adapter = new InfinitivesRecyclerViewAdapter(ViewModel);
            RecyclerView.SetAdapter(Adapter);
        }
    }
}
