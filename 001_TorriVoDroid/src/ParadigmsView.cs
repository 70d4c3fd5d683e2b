/*
 * Fragment that shows the paradigm settings as a sectioned list. It listens for property changes
 * on its view model and redraws the whole list on any change. The subscription is made in
 * OnCreateView and removed in OnDestroyView, so it lasts exactly as long as the view. The adapter
 * is rebuilt on each start.
 */
using Android.App;
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using TorriVo.Core.ViewModels;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System.ComponentModel;

namespace TorriVo.Droid {
	[MvxFragmentPresentation (ActivityHostViewModelType = typeof (RootViewModel), FragmentContentId = TorriVo.Droid.Resource.Id.content_frame, AddToBackStack = true, IsCacheableFragment = false)]
	public class ParadigmsView : TableFragment<ParadigmsViewModel> {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            CanPopBackStack = true;
            HasOptionsMenu = true;
            (ViewModel as INotifyPropertyChanged).PropertyChanged += OnPropertyChanged;
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        public override void OnStart() {
            base.OnStart();
            Adapter = new ParadigmsRecyclerViewAdapter(ViewModel);
            RecyclerView.SetAdapter (Adapter);
        }

        public override void OnResume() {
            base.OnResume();
            ActionBar.Title = ViewModel.ScreenTitle;
        }

        void OnPropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Any property change redraws every row, whatever property it was. Adapter is null
            // until OnStart runs, hence the null-conditional.
            Adapter?.NotifyDataSetChanged();
        }

        /// <summary>
        /// Removing the handler here matches the subscription in OnCreateView, so a recreated view
        /// does not add a second handler.
        /// </summary>
        public override void OnDestroyView() {
            base.OnDestroyView();
            (ViewModel as INotifyPropertyChanged).PropertyChanged -= OnPropertyChanged;
        }

	}
}
