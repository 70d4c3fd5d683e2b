/*
 * Shows a label and a time from TimeInputCellViewModel, as 24-hour or 12-hour text depending on
 * Is24HourFormat. The time text follows the view model: a PropertyChanged for Value reformats it,
 * and setting Is24HourFormat reformats it immediately. Theme colors are applied at bind time and
 * again on each StyleChanged.
 */
using System.ComponentModel;
using Android.Widget;
using Android.Content;
using Android.Views;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using JetBrains.Annotations;
using MvvmCross.Plugin.Color.Platforms.Android;

namespace TorriVo.Droid
{
    public class TimeInputViewHolder : ClickableViewHolder
    {
        private bool _is24HourFormat;
        private readonly Theme _theme;
        private readonly View _itemView;
        private readonly TextView _text;
        private readonly TextView _time;

        private TimeInputCellViewModel _viewModel;
        
        public bool Is24HourFormat
        {
            get => _is24HourFormat;
            // The setter reformats at once, which reads _viewModel, so it needs SetViewModel to
            // have run first.
            set
            {
                _is24HourFormat = value;
                UpdateTime();
            }
        }
        
        public TimeInputViewHolder(View itemView, Theme theme) : base(itemView)
        {
            _itemView = itemView;
            _text = itemView.FindViewById<TextView>(Resource.Id.cell_text);
            _time = itemView.FindViewById<TextView>(Resource.Id.cell_time);
            _theme = theme;
        }
        
        public void SetViewModel([NotNull] TimeInputCellViewModel viewModel)
        {
            // Removed first, from the view model bound before, so rebinding never leaves a
            // handler on an old view model or adds it twice.
            if (_viewModel != null)
                _viewModel.PropertyChanged -= OnPropertyChanged;
            _viewModel = viewModel;
            _text.Text = _viewModel.Label;

            // Formats before subscribing, so the first text shows without waiting for a change.
            UpdateTime();
            _viewModel.PropertyChanged += OnPropertyChanged;

            _theme.StyleChanged -= OnThemeStyleChanged;
            OnThemeStyleChanged(_theme.Style);
            _theme.StyleChanged += OnThemeStyleChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_viewModel.Value))
            {
                UpdateTime();
            }
        }

        private void UpdateTime()
        {
            // For a time of 14:05, "HH:mm" gives "14:05" and "h:mm tt" gives "2:05 PM". The text
            // that tt produces depends on the current culture.
            _time.Text = _viewModel.Value.ToString(Is24HourFormat ? "HH:mm" : "h:mm tt");
        }

        private void OnThemeStyleChanged(ThemeStyle style)
        {
            _itemView.SetBackgroundColor(_theme.Background.ToNativeColor());
            _text.SetTextColor(_theme.TableText.ToNativeColor());
            _time.SetTextColor(_theme.Active.ToNativeColor());
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _theme.StyleChanged -= OnThemeStyleChanged;
                _viewModel.PropertyChanged -= OnPropertyChanged;
                _text.Dispose();
                _time.Dispose();
            }
            
            base.Dispose(disposing);
        }
    }
}
