/*
 * Shows the settings screen as a sectioned list and opens OK-only alert dialogs when the view
 * model asks for one. Setup binds the view model's alert interaction to AlertInteraction one way,
 * and the property's setter moves the dialog handler to each new interaction. OnStart attaches a
 * fresh SettingsRecyclerViewAdapter, which reads section counts, headers, footers and items
 * directly from SettingsViewModel.Sections.
 */
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using static TorriVo.Droid.SectionedRecyclerViewAdapter;

namespace TorriVo.Droid
{
    [MvxFragmentPresentation(ActivityHostViewModelType = typeof(RootViewModel), FragmentContentId = Resource.Id.inner_content_frame, AddToBackStack = true, IsCacheableFragment = false)]
    public class SettingsView : TableFragment<SettingsViewModel>
    {
        private IMvxInteraction<OkAlertPayload>? _alertInteraction;

        public IMvxInteraction<OkAlertPayload>? AlertInteraction
        {
            get => _alertInteraction;
            set
            {
                // Detaches from the previous interaction before attaching to the new one, so only
                // the current interaction opens dialogs.
                if (_alertInteraction != null)
                {
                    _alertInteraction.Requested -= OnAlertInteractionRequested;
                }

                _alertInteraction = value;
                _alertInteraction.Requested += OnAlertInteractionRequested;
            }
        }

        protected override void Setup()
        {
            base.Setup();
            var set = this.CreateBindingSet<SettingsView, SettingsViewModel>();
            // One way only: the view model supplies the interaction, and this view never writes it
            // back.
            set.Bind(this).For(view => view.AlertInteraction).To(viewModel => viewModel.AlertInteraction).OneWay();
            set.Apply();
        }

        public override void OnStart()
        {
            base.OnStart();

            // A new adapter is made on every start and reads the view model's current sections.
            Adapter = new SettingsRecyclerViewAdapter(ViewModel!);

            RecyclerView!.SetAdapter(Adapter);
        }

        public override void OnResume()
        {
            base.OnResume();
            ActionBar!.Title = ViewModel.TabName;
        }

        /// <summary>
        /// Builds the dialog from the payload. The callback runs only when the OK button is
        /// pressed, and it is skipped if null.
        /// </summary>
        private void OnAlertInteractionRequested(object? sender, MvxValueEventArgs<OkAlertPayload> eventArgs)
        {
            var payload = eventArgs.Value;

            var dialogBuilder = new Android.App.AlertDialog.Builder(Context!);
            dialogBuilder.SetTitle(payload.Title!);
            dialogBuilder.SetMessage(payload.Description!);

            dialogBuilder.SetPositiveButton(payload.OkBtnTitle!, (_, _) =>
            {
                payload.Callback?.Invoke();
            });
            dialogBuilder.Show();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // Detaches from the interaction when the view goes; the field itself keeps its value.
            if (_alertInteraction != null)
            {
                _alertInteraction.Requested -= OnAlertInteractionRequested;
            }
        }
    }

    public class SettingsRecyclerViewAdapter : ConfigurationRecyclerViewAdapter
    {
        private readonly SettingsViewModel _viewModel;

        public SettingsRecyclerViewAdapter(SettingsViewModel viewModel)
            : base(viewModel)
        {
            _viewModel = viewModel;
        }

        public override int NumbersOfSections()
        {
            return _viewModel.Sections.Count;
        }

        public override int RowsInSection(int sectionIndex)
        {
            // Counts two positions beyond the section's items, so a section with 3 items reports 5
            // rows.
            return _viewModel.Sections[sectionIndex].Items.Count + 2;
        }

        public override string? HeaderForSection(int sectionIndex)
        {
            return _viewModel.Sections[sectionIndex].Header;
        }

        public override string? FooterForSection(int sectionIndex)
        {
            return _viewModel.Sections[sectionIndex].Footer;
        }

        public override object? GetItem(IndexPath indexPath)
        {
            // A negative ItemIndex names a row that is not an item, so null is returned for it.
            if (indexPath.ItemIndex >= 0)
            {
                return _viewModel.Sections[indexPath.SectionIndex].Items[indexPath.ItemIndex];
            }

            return null;
        }

    }
}
