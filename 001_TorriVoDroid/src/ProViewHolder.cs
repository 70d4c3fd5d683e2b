/*
 * Binds a tappable row that shows a label in the theme's secondary text color next to a badge
 * image tinted with the Active color. The label is the only value read from the view model, and
 * SetViewModel assigns no ClickAction. Colors are applied at bind time and again on each
 * Theme.StyleChanged, until Dispose removes the handler.
 */
using Android.Content.Res;
using Android.Widget;
using Android.Views;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using JetBrains.Annotations;
using MvvmCross.Plugin.Color.Platforms.Android;

namespace TorriVo.Droid
{
    public class ProViewHolder : ClickableViewHolder
    {
        private readonly Theme _theme;
        private readonly View _itemView;
        private readonly TextView _text;
        private readonly ImageView _badge;
        private ProCellViewModel _viewModel;

        public ProViewHolder(View itemView, Theme theme) : base(itemView)
        {
            _itemView = itemView;
            _text = itemView.FindViewById<TextView>(Resource.Id.cell_text);
            _badge = itemView.FindViewById<ImageView>(Resource.Id.cell_badge);
            _theme = theme;
        }
        
        public void SetViewModel([NotNull] ProCellViewModel viewModel)
        {
            _viewModel = viewModel;
            _text.Text = _viewModel.Label;

            // Unhooking before hooking keeps a single subscription across repeated binds.
            _theme.StyleChanged -= OnThemeStyleChanged;
            OnThemeStyleChanged(_theme.Style);
            _theme.StyleChanged += OnThemeStyleChanged;
        }

        private void OnThemeStyleChanged(ThemeStyle style)
        {
            _itemView.SetBackgroundColor(_theme.Background.ToNativeColor());
            _text.SetTextColor(_theme.SecondaryText.ToNativeColor());
            // ColorStateList.ValueOf gives the badge the same tint in every state.
            _badge.ImageTintList = ColorStateList.ValueOf(_theme.Active.ToNativeColor());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _theme.StyleChanged -= OnThemeStyleChanged;
                _text?.Dispose();
                _badge?.Dispose();
            }
            
            base.Dispose(disposing);
        }
    }
}
