/*
 * Fragment that shows the filters as a sectioned list and turns the view model's interaction
 * requests into Android dialogs. Setup binds the view model's alert and yes/no interactions one
 * way onto this fragment's properties. Each property setter moves the Requested handler to the new
 * interaction. A handler builds an AlertDialog from the payload and reports the chosen button
 * through the payload callback. The adapter is rebuilt on each start, the title is set on each
 * resume, and handlers are detached when the view is destroyed.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using TorriVo.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System;
using DialogClickEventArgs = Android.Content.DialogClickEventArgs;
using EventHandler = System.EventHandler;

namespace TorriVo.Droid {
	[MvxFragmentPresentation (ActivityHostViewModelType = typeof (RootViewModel), FragmentContentId = TorriVo.Droid.Resource.Id.content_frame, AddToBackStack = true, IsCacheableFragment = false)]
	public class FiltersView : TableFragment<FiltersViewModel> {
		private MvvmCross.ViewModels.IMvxInteraction<OkAlertPayload> _alertInteraction;
		private MvvmCross.ViewModels.IMvxInteraction<YesNoDialogPayload> _dialogInteraction;

		/// <summary>
		/// The setter removes the handler from the interaction it held before subscribing to the
		/// new one, so at most one subscription per property stays active.
		/// </summary>
		public MvvmCross.ViewModels.IMvxInteraction<OkAlertPayload> AlertInteraction {
			get { return _alertInteraction; }
			set {
				if (_alertInteraction != null) {
					_alertInteraction.Requested -= OnAlertInteractionRequested;
				}

				_alertInteraction = value;

				_alertInteraction.Requested += OnAlertInteractionRequested;
			}
		}

		public MvvmCross.ViewModels.IMvxInteraction<YesNoDialogPayload> DialogInteraction {
			get { return _dialogInteraction; }
			set {
				if (_dialogInteraction != null) {
					_dialogInteraction.Requested -= OnDialogInteractionRequested;
				}

				_dialogInteraction = value;

				_dialogInteraction.Requested += OnDialogInteractionRequested;
			}
		}

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            // These flags are set before the base view is created.
            CanPopBackStack = true;
            HasOptionsMenu = true;
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

		protected override void Setup () {
			var set = this.CreateBindingSet <FiltersView, FiltersViewModel> ();
			// One-way bindings push the view model's interaction objects into the properties
			// above. That is what triggers the handler subscription.
			set.Bind(this).For(view => view.AlertInteraction).To(viewModel => viewModel.AlertInteraction).OneWay();
			set.Bind(this).For(view => view.DialogInteraction).To(viewModel => viewModel.DialogInteraction).OneWay();
			set.Apply();
		}

        public override void OnStart() {
            base.OnStart();
            // A new adapter is created on every OnStart, so the list reflects the view model's
            // sections as they are at that moment.
            Adapter = new FiltersRecyclerViewAdapter(ViewModel);
            RecyclerView.SetAdapter(Adapter);
        }

        public override void OnResume() {
            base.OnResume();
            // The title is set on every resume, so it is refreshed when returning to this
            // fragment.
            ActionBar.Title = ViewModel.ScreenTitle;
        }

        void OnAlertInteractionRequested(object sender, MvvmCross.Base.MvxValueEventArgs<OkAlertPayload> eventArgs) {
            var payload = eventArgs.Value;

            AlertDialog.Builder alert = new AlertDialog.Builder(Context);
            alert.SetTitle(payload.Title);
            alert.SetMessage(payload.Description);
            // The callback is optional. Tapping OK with no callback only closes the dialog.
            alert.SetPositiveButton(payload.OkBtnTitle, (a, args) => {
                payload.Callback?.Invoke();
            });

            alert.Show();
        }

        void OnDialogInteractionRequested(object sender, MvvmCross.Base.MvxValueEventArgs<YesNoDialogPayload> args) {
            var payload = args.Value;

            AlertDialog.Builder alert = new AlertDialog.Builder(Context);
            alert.SetTitle(payload.Title);
            alert.SetMessage(payload.Description);
            // Yes reports true to the payload callback.
            alert.SetPositiveButton(payload.YesBtnTitle, (a, e) => {
                payload.Callback?.Invoke(true);
            });

            // No reports false. Dismissing the dialog another way calls neither button handler.
            alert.SetNegativeButton(payload.NoBtnTitle, (a, e) => {
                payload.Callback?.Invoke(false);
            });

            alert.Show();
        }


        /// <summary>
        /// Unsubscribes both handlers so the interactions no longer call into a fragment without a
        /// view.
        /// </summary>
        public override void OnDestroyView() {
            base.OnDestroyView();
            if (_alertInteraction != null) {
                _alertInteraction.Requested -= OnAlertInteractionRequested;
            }

            if (_dialogInteraction != null) {
                _dialogInteraction.Requested -= OnDialogInteractionRequested;
            }
        }

	}
}
