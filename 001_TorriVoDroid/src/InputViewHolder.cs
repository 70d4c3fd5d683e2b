/*
 * Binds a row that edits an integer: a label sits beside an EditText whose text mirrors
 * InputCellViewModel.Value. Typed text is written back only when the field loses focus or the
 * keyboard's Done action fires. In both paths, text that does not parse as an int leaves Value
 * unchanged, and the field is reset to Value's text. Theme colors are applied on bind and on every
 * StyleChanged.
 */
using Android.Graphics;
using Android.Widget;
using Android.Views;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using JetBrains.Annotations;
using MvvmCross.Plugin.Color.Platforms.Android;

namespace TorriVo.Droid
{
    public class InputViewHolder : NonRecyclableHolder
    {
        private readonly Theme _theme;
        private readonly View _itemView;
        private readonly TextView _text;
        private readonly EditText _input;
        private InputCellViewModel _viewModel;
        
        public InputViewHolder(View itemView, Theme theme) : base(itemView)
        {
            _itemView = itemView;
            _text = itemView.FindViewById<TextView>(Resource.Id.cell_text);
            _input = itemView.FindViewById<EditText>(Resource.Id.cell_input);

            // Forces the keyboard's action key to Done, so OnEditorAction receives the Done id it
            // checks for.
            _input.ImeOptions = Android.Views.InputMethods.ImeAction.Done;
            _input.FocusChange += OnFocusChange;
            _input.EditorAction += OnEditorAction;
            _theme = theme;
        }

        public void SetViewModel([NotNull] InputCellViewModel viewModel)
        {
            _viewModel = viewModel;
            _text.Text = _viewModel.Label;

            _input.Text = _viewModel.Value.ToString();
            _theme.StyleChanged -= OnThemeStyleChanged;
            OnThemeStyleChanged(_theme.Style);
            _theme.StyleChanged += OnThemeStyleChanged;
        }

        private void OnThemeStyleChanged(ThemeStyle style)
        {
            _itemView.SetBackgroundColor(_theme.Background.ToNativeColor());
            _text.SetTextColor(_theme.TableText.ToNativeColor());
            _input.SetTextColor(_theme.Active.ToNativeColor());
        }

        private void OnFocusChange(object sender, View.FocusChangeEventArgs e)
        {
            // FocusChange fires on both gaining and losing focus; only losing it commits. Example:
            // with Value 7, the text "12a" fails TryParse, so Value stays 7 and the field shows
            // "7" again.
            if (!_input.IsFocused)
            {
                if (int.TryParse(_input.Text, out int value))
                {
                    _viewModel.Value = value;
                }
                _input.Text = _viewModel.Value.ToString();
            }
        }

        private void OnEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
            {
                // Calling OnEditorAction would run this handler again. Unhooking it first prevents
                // that re-entry, and it is hooked back right after.
                _input.EditorAction -= OnEditorAction;
                _input.OnEditorAction(Android.Views.InputMethods.ImeAction.Done);
                _input.EditorAction += OnEditorAction;
                // If the field had focus, clearing it also runs OnFocusChange, which commits the
                // same text. The commit below then repeats it with the same result.
                _input.ClearFocus();

                if (int.TryParse(_input.Text, out int value))
                {
                    _viewModel.Value = value;
                }
                _input.Text = _viewModel.Value.ToString();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _theme.StyleChanged -= OnThemeStyleChanged;
                _input.FocusChange -= OnFocusChange;
                _input.EditorAction -= OnEditorAction;

                _input.ClearFocus();
                _input.Dispose();
                _text.Dispose();
            }
            
            base.Dispose(disposing);
        }
    }
}
