/*
 * Keeps a radio button and a SingleSelectionCellViewModel's IsSelected in step in both directions.
 * A user toggle writes IsSelected, and a PropertyChanged for IsSelected coming from elsewhere sets
 * Checked. Each direction briefly unhooks the opposite handler while it writes, so a change does
 * not echo back into its source. The button tint is a two-entry state list built from the theme
 * and rebuilt on every StyleChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using JetBrains.Annotations;
using MvvmCross.Plugin.Color.Platforms.Android;

namespace TorriVo.Droid
{
    public class RadioButtonViewHolder : NonRecyclableHolder
    {
        private readonly Theme _theme;
        private readonly View _itemView;
        private readonly AppCompatRadioButton _radioBtn;
        private readonly TextView _text;
        private SingleSelectionCellViewModel _viewModel;

        public RadioButtonViewHolder(View itemView, Theme theme) : base(itemView)
        {
            _itemView = itemView;
            _radioBtn = itemView.FindViewById<AppCompatRadioButton>(Resource.Id.cell_radio_btn);
            _text = itemView.FindViewById<TextView>(Resource.Id.cell_text);
            _theme = theme;
        }
        
        public void SetViewModel([NotNull] SingleSelectionCellViewModel viewModel)
        {
            // Handlers are removed before the checked state is pushed, so setting Checked here
            // does not write back to the view model, and so rebinding never subscribes twice. The
            // view model's handler is removed from the view model bound before.
            if (_viewModel != null)
                _viewModel.PropertyChanged -= OnPropertyChanged;
            _viewModel = viewModel;
            _text.Text = _viewModel.Label;

            _radioBtn.CheckedChange -= OnCheckedChange;
            _theme.StyleChanged -= OnThemeStyleChanged;
            
            _radioBtn.Checked = _viewModel.IsSelected;
            OnThemeStyleChanged(_theme.Style);
            
            _viewModel.PropertyChanged += OnPropertyChanged;
            _radioBtn.CheckedChange += OnCheckedChange;
            _theme.StyleChanged += OnThemeStyleChanged;
        }

        private void OnThemeStyleChanged(ThemeStyle style)
        {
            _itemView.SetBackgroundColor(_theme.Background.ToNativeColor());
            _text.SetTextColor(_theme.TableText.ToNativeColor());

            // In an Android state list a negative attribute id means that state is absent. So a
            // checked button is tinted Active and an unchecked one Disabled.
            _radioBtn.ButtonTintList = ExtensionsDroid.ConvertToColorStateList(
                new List<(int[], System.Drawing.Color)>
                {
                    (new[] { Android.Resource.Attribute.StateChecked }, _theme.Active),
                    (new[] { -Android.Resource.Attribute.StateChecked }, _theme.Disabled)
                }
            );
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsSelected is acted on. A Label changed after binding is not shown until the
            // next SetViewModel.
            if (e.PropertyName == nameof(_viewModel.IsSelected))
            {
                // Detaching CheckedChange keeps this update, which comes from the view model, from
                // being written back as if the user had toggled the button.
                _radioBtn.CheckedChange -= OnCheckedChange;
                _radioBtn.Checked = _viewModel.IsSelected;
                _radioBtn.CheckedChange += OnCheckedChange;
            }
        }

        private void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Detaching keeps the PropertyChanged raised by the IsSelected setter from setting
            // Checked again while the button is already changing.
            _viewModel.PropertyChanged -= OnPropertyChanged;
            _viewModel.IsSelected = _radioBtn.Checked;
            _viewModel.PropertyChanged += OnPropertyChanged;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _theme.StyleChanged -= OnThemeStyleChanged;
                _radioBtn.CheckedChange -= OnCheckedChange;
                // The view model may outlive the row as well.
                _viewModel.PropertyChanged -= OnPropertyChanged;

                _text.Dispose();
                _radioBtn.Dispose();
            }
            
            base.Dispose(disposing);
        }
    }
}
