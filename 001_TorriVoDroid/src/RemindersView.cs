/*
 * Reminders settings page in content_frame over the tabs. OnStart passes ShowTimePicker to the
 * sections adapter, so a tap on a time row opens a TimePickerDialog here. The picked time is
 * written back to that row's view model.
 */
using System;
using Android.App;
using Android.OS;
using Android.Text.Format;
using Android.Views;
using TorriVo.Core.ViewModels;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace TorriVo.Droid {
	/// <summary>
	/// The reminder switch and time; the time row opens a time picker.
	/// </summary>
	[MvxFragmentPresentation (ActivityHostViewModelType = typeof (RootViewModel), FragmentContentId = TorriVo.Droid.Resource.Id.content_frame, AddToBackStack = true, IsCacheableFragment = false)]
	public class RemindersView : TableFragment<RemindersViewModel> {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            CanPopBackStack = true;
            HasOptionsMenu = true;
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        public override void OnStart() {
            base.OnStart();
            ActionBar.Title = ViewModel.ScreenTitle;
            Adapter = new SectionsRecyclerViewAdapter(ViewModel, () => ViewModel.Sections, ShowTimePicker);
            RecyclerView.SetAdapter(Adapter);
        }

        private void ShowTimePicker(TimeInputCellViewModel cell) {
            var time = cell.Value;
            new TimePickerDialog(Context, (sender, e) => {
                // Only hour and minute change: the old value's date is kept and seconds drop to 0,
                // so 07:45:30 with 21:10 picked becomes 21:10:00 on the same day.
                cell.Value = new DateTime(time.Year, time.Month, time.Day, e.HourOfDay, e.Minute, 0);
            }, time.Hour, time.Minute, DateFormat.Is24HourFormat(Context)).Show();
        }
    }
}
