/*
 * Binds a tappable row to an ActionCellViewModel: the label fills the cell text, and the view
 * model's Action becomes the click action inherited from ClickableViewHolder. Colors come from the
 * shared Theme. SetViewModel applies the current style at once and subscribes to StyleChanged, so
 * a later style switch recolors the row. Dispose detaches that handler.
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
    public class ActionViewHolder : ClickableViewHolder
    {
        private readonly Theme _theme;
        private readonly View _itemView;
        private readonly TextView _text;
        private readonly ImageView _chevron;
        private ActionCellViewModel _viewModel;

        public ActionViewHolder(View itemView, Theme theme) : base(itemView)
        {
            _itemView = itemView;
            _text = itemView.FindViewById<TextView>(Resource.Id.cell_text);
            _chevron = itemView.FindViewById<ImageView>(Resource.Id.cell_chevron);
            _theme = theme;
        }
        
        public void SetViewModel([NotNull] ActionCellViewModel viewModel)
        {
            _viewModel = viewModel;
            _text.Text = _viewModel.Label;
            ClickAction = _viewModel.Action;

            // Removing before adding keeps exactly one subscription, even when the same holder is
            // bound again to another view model.
            _theme.StyleChanged -= OnThemeStyleChanged;
            OnThemeStyleChanged(_theme.Style);
            _theme.StyleChanged += OnThemeStyleChanged;
        }

        private void OnThemeStyleChanged(ThemeStyle style)
        {
            _itemView.SetBackgroundColor(_theme.Background.ToNativeColor());
            _text.SetTextColor(_theme.TableText.ToNativeColor());
            _chevron.ImageTintList = _theme.SecondaryText.ToColorStateList();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The Theme's event holds a reference to this holder, so without this removal the
                // disposed row would still be reachable and would still be recolored.
                _theme.StyleChanged -= OnThemeStyleChanged;
                _text.Dispose();
                _chevron.Dispose();
            }
            
            base.Dispose(disposing);
        }
    }
}
