/*
 * Answer settings page, shown in RootView's content_frame and added to the back stack; its rows
 * come from a SectionsRecyclerViewAdapter built in OnStart. Setup binds the view model's yes/no
 * interaction one way to DialogInteraction. Each request then opens an AlertDialog whose buttons
 * send true or false to the payload's callback, and OnDestroyView stops listening.
 */
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using TorriVo.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace TorriVo.Droid {
	/// <summary>
	/// Answer settings; resetting ratings and history asks first in a yes/no dialog.
	/// </summary>
	[MvxFragmentPresentation (ActivityHostViewModelType = typeof (RootViewModel), FragmentContentId = TorriVo.Droid.Resource.Id.content_frame, AddToBackStack = true, IsCacheableFragment = false)]
	public class AnswersView : TableFragment<AnswersViewModel> {
		private MvvmCross.ViewModels.IMvxInteraction<YesNoDialogPayload> _dialogInteraction;

		public MvvmCross.ViewModels.IMvxInteraction<YesNoDialogPayload> DialogInteraction {
			get { return _dialogInteraction; }
			// The handler is moved from the old interaction to the new one, so a rebinding never
			// leaves two subscriptions each opening its own dialog.
			set {
				if (_dialogInteraction != null) {
					_dialogInteraction.Requested -= OnDialogInteractionRequested;
				}

				_dialogInteraction = value;

				_dialogInteraction.Requested += OnDialogInteractionRequested;
			}
		}

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            CanPopBackStack = true;
            HasOptionsMenu = true;
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

		protected override void Setup () {
			var set = this.CreateBindingSet <AnswersView, AnswersViewModel> ();
			set.Bind(this).For(view => view.DialogInteraction).To(viewModel => viewModel.DialogInteraction).OneWay();
			set.Apply();
		}

        public override void OnStart() {
            base.OnStart();
            ActionBar.Title = ViewModel.ScreenTitle;
            // A delegate rather than the list is passed, so every count and row lookup reads the
            // view model's current Sections.
            Adapter = new SectionsRecyclerViewAdapter(ViewModel, () => ViewModel.Sections);
            RecyclerView.SetAdapter(Adapter);
        }

        void OnDialogInteractionRequested(object sender, MvvmCross.Base.MvxValueEventArgs<YesNoDialogPayload> args) {
            var payload = args.Value;

            AlertDialog.Builder alert = new AlertDialog.Builder(Context);
            alert.SetTitle(payload.Title);
            alert.SetMessage(payload.Description);
            alert.SetPositiveButton(payload.YesBtnTitle, (a, e) => {
                payload.Callback?.Invoke(true);
            });
            alert.SetNegativeButton(payload.NoBtnTitle, (a, e) => {
                payload.Callback?.Invoke(false);
            });

            // Dismissing with back or an outside tap presses neither button, so the callback is
            // then never called.
            alert.Show();
        }

        public override void OnDestroyView() {
            base.OnDestroyView();
            if (_dialogInteraction != null) {
                _dialogInteraction.Requested -= OnDialogInteractionRequested;
            }
        }
	}
}
