/*
 * Turns VerbsViewModel.Sections into one flat RecyclerView list in which each section yields a
 * header row, its items and a footer row. The base class maps flat positions to an IndexPath whose
 * ItemIndex is -1 for a header and -2 for a footer. GetItemViewType picks a row kind from that
 * path, OnCreateViewHolder inflates the matching layout, and OnBindViewHolder fills it and sets a
 * click action that raises the item-clicked event with the row's index path. Verb and pro view
 * holders subscribe to the theme's StyleChanged event to recolour themselves and unsubscribe when
 * disposed.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using MvvmCross.Plugin.Color.Platforms.Android;

namespace TorriVo.Droid
{
    public class VerbRecyclerViewAdapter : SectionedRecyclerViewAdapter
    {
        /// <summary>
        /// Cast to and from int as RecyclerView view types, so declaration order fixes the numbers.
        /// GetItemViewType returns only EmptyPlaceholder, Header, Footer, Verb and Pro.
        /// </summary>
        public enum ItemType
        {
            Error,
            EmptyPlaceholder,
            Header,
            Footer,
            Verb,
            Pro
        }
        
        private readonly VerbsViewModel _viewModel;

        public class VerbViewHolder : ClickableViewHolder
        {
            public TextView SpanishName { get; }
            public TextView TranslationName { get; }
            public ImageView Chevron { get; }
            public Verb Verb { get; private set; }
            /// <summary>
            /// Chooses between the normal and the struck-through colour scheme each time the style
            /// is applied.
            /// </summary>
            private bool _isEnabled;
            private readonly Theme _theme;
            private readonly View _itemView;

            public VerbViewHolder(View itemView, Theme theme) : base(itemView)
            {
                _itemView = itemView;
                SpanishName = itemView.FindViewById<TextView>(Resource.Id.verbSpanish);
                TranslationName = itemView.FindViewById<TextView>(Resource.Id.verbTranslation);
                Chevron = itemView.FindViewById<ImageView>(Resource.Id.verbChevronImageView);
                _theme = theme;
            }

            /// <summary>
            /// Holders are recycled across many binds, so the handler is removed before it is added
            /// again to avoid stacking duplicates. The direct call applies the current style at
            /// once.
            /// </summary>
            public void SetVerb(Verb verb, bool enabled)
            {
                Verb = verb;
                _isEnabled = enabled;
                SpanishName.Text = verb.Spanish;
                TranslationName.Text = verb.Translation;
                _theme.StyleChanged -= OnThemeStyleChanged;
                OnThemeStyleChanged(_theme.Style);
                _theme.StyleChanged += OnThemeStyleChanged;
            }
            
            private void OnThemeStyleChanged(ThemeStyle style)
            {
                _itemView.SetBackgroundColor(_theme.Background.ToNativeColor());

                // Both branches set every colour and either set or clear strike-through, because a
                // recycled holder may still carry the other state.
                if (_isEnabled)
                {
                    SpanishName.SetTextColor(_theme.TableText.ToNativeColor());
                    // Clearing with an and-not removes only the strike-through bit and keeps the
                    // label's other paint flags.
                    SpanishName.PaintFlags &= ~PaintFlags.StrikeThruText;
                    
                    TranslationName.SetTextColor(_theme.SecondaryText.ToNativeColor());
                    TranslationName.PaintFlags &= ~PaintFlags.StrikeThruText;
                    
                    Chevron.ImageTintList = _theme.TertiaryText.ToColorStateList();
                }
                else
                {
                    SpanishName.SetTextColor(_theme.TertiaryText.ToNativeColor());
                    SpanishName.PaintFlags |= PaintFlags.StrikeThruText;
                                        
                    TranslationName.SetTextColor(_theme.TertiaryText.ToNativeColor());
                    TranslationName.PaintFlags |= PaintFlags.StrikeThruText;
                    
                    Chevron.ImageTintList = _theme.TertiaryText.ToColorStateList();
                }
            }
            
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // Unsubscribing stops the theme from keeping a disposed holder alive and
                    // calling into it.
                    _theme.StyleChanged -= OnThemeStyleChanged;
                    SpanishName?.Dispose();
                    TranslationName?.Dispose();
                    Chevron?.Dispose();
                }
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Has no per-bind state, so it subscribes once in the constructor and applies the current
        /// style immediately.
        /// </summary>
        protected class ProViewHolder : ClickableViewHolder
        {
            public TextView SpanishName { get; }
            private readonly Theme _theme;
            private readonly View _itemView;
            private readonly ImageView _badge;

            public ProViewHolder(View itemView, Theme theme) : base(itemView)
            {
                _itemView = itemView;
                _badge = itemView.FindViewById<ImageView>(Resource.Id.badge);
                SpanishName = itemView.FindViewById<TextView>(Resource.Id.verbSpanish);
                _theme = theme;
                _theme.StyleChanged += OnThemeStyleChanged;
                OnThemeStyleChanged(_theme.Style);
            }
            
            private void OnThemeStyleChanged(ThemeStyle style)
            {
                _itemView.SetBackgroundColor(_theme.Background.ToNativeColor());
                _badge.ImageTintList = Android.Content.Res.ColorStateList.ValueOf(_theme.Active.ToNativeColor());
                SpanishName.SetTextColor(_theme.TertiaryText.ToNativeColor());
            }
            
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    _theme.StyleChanged -= OnThemeStyleChanged;
                    _badge?.Dispose();
                    SpanishName?.Dispose();
                }
                base.Dispose(disposing);
            }
        }

        public VerbRecyclerViewAdapter(VerbsViewModel viewModel) : base(viewModel)
        {
            _viewModel = viewModel;
        }

        public override int NumbersOfSections()
        {
            return _viewModel.Sections.Count;
        }

        public override int RowsInSection(int sectionIndex)
        {
            // A section with 3 items yields 5 rows. The footer slot counts even when the footer is
            // null, because GetItemViewType then fills it with a placeholder row.
            return _viewModel.Sections[sectionIndex].Items.Count + 2; // + header + footer
        }

        public override string HeaderForSection(int sectionIndex)
        {
            return _viewModel.Sections[sectionIndex].Header;
        }

        public override string FooterForSection(int sectionIndex)
        {
            return _viewModel.Sections[sectionIndex].Footer;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch ((ItemType) viewType)
            {
                case ItemType.EmptyPlaceholder:
                    // The placeholder reuses HeaderViewHolder with its own layout. Any view type
                    // not listed here gets no holder.
                    var placeholderView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.main_verb_cell_empty_placeholder, parent, false);
                    return new HeaderViewHolder(placeholderView, _viewModel.Theme);
                case ItemType.Header:
                    var headerView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.main_verb_cell_header, parent, false);
                    return new HeaderViewHolder(headerView, _viewModel.Theme);
                case ItemType.Footer:
                    var footerView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.main_verb_cell_footer, parent, false);
                    return new FooterViewHolder(footerView, _viewModel.Theme);
                case ItemType.Verb:
                    var verbView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.main_verb_cell, parent, false);
                    return new VerbViewHolder(verbView, _viewModel.Theme);
                case ItemType.Pro:
                    var proView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.main_verb_pro_cell, parent, false);
                    return new ProViewHolder(proView, _viewModel.Theme);
            }
            return null;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The index path is captured by the click lambdas below, so a click reports the row
            // this holder was last bound to.
            IndexPath indexPath = GetIndexPathWithPosition(position);
            ItemType viewType = (ItemType) GetItemViewType(position);

            switch (viewType)
            {
                case ItemType.Header:
                    // The Title check lets a layout without a title view bind without error.
                    if (holder is HeaderViewHolder headerViewHolder && headerViewHolder.Title != null)
                        headerViewHolder.Title.Text = _viewModel.Sections[indexPath.SectionIndex].Header;
                    break;
                case ItemType.Footer:
                    if (holder is FooterViewHolder footerViewHolder && footerViewHolder.Title != null)
                        footerViewHolder.Title.Text = FooterForSection(indexPath.SectionIndex);
                    break;
                case ItemType.Verb:
                    Verb verb = GetVerb(indexPath);
                    if (holder is VerbViewHolder verbViewHolder)
                    {
                        verbViewHolder.ClickAction = () =>
                        {
                            InvokeOnItemClicked(new ItemClickedEventArgs {IndexPath = indexPath});
                        };
                        // The enabled flag picks the colour scheme and strike-through in
                        // VerbViewHolder.
                        bool isEnabled = _viewModel.VerbIsEnabled(verb);
                        verbViewHolder.SetVerb(verb, isEnabled);
                    }

                    break;
                case ItemType.Pro:
                    // Pro rows are always created as ProViewHolder in OnCreateViewHolder, which
                    // this cast relies on.
                    var proHolder = holder as ProViewHolder;
                    proHolder.SpanishName.Text = GetVerb(indexPath).Spanish;
                    proHolder.ClickAction = () =>
                    {
                        InvokeOnItemClicked(new ItemClickedEventArgs {IndexPath = indexPath});
                    };
                    break;
            }
        }

        public override int GetItemViewType(int position)
        {
            IndexPath indexPath = GetIndexPathWithPosition(position);
            if (indexPath.ItemIndex == -1) // header
            {
                return (int) ItemType.Header;
            }

            if (indexPath.ItemIndex == -2) // footer
            {
                // A null footer turns the footer slot into an EmptyPlaceholder row instead of a
                // Footer row.
                return FooterForSection(indexPath.SectionIndex) == null ? (int) ItemType.EmptyPlaceholder : (int) ItemType.Footer;
            }

            Verb verb = GetVerb(indexPath);
            // A verb is shown as a locked Pro row only when it is marked pro and the view model
            // reports no pro version; otherwise it is a normal verb row.
            return verb.IsPro && !_viewModel.IsProVersion ? (int) ItemType.Pro : (int) ItemType.Verb;
        }

        public override object GetItem(IndexPath indexPath)
        {
            // Header and footer slots have negative item indexes and carry no item, so they return
            // null.
            return indexPath.ItemIndex < 0 ? null : _viewModel.Sections[indexPath.SectionIndex].Items[indexPath.ItemIndex];
        }

        public Verb GetVerb(IndexPath indexPath)
        {
            // Returns null for header and footer slots and for any index past the sections or
            // items. Otherwise it casts the item to Verb.
            if (indexPath.ItemIndex < 0
                || indexPath.SectionIndex >= _viewModel.Sections.Count
                || indexPath.ItemIndex >= _viewModel.Sections[indexPath.SectionIndex].Items.Count)
                return null;
            return (Verb) _viewModel.Sections[indexPath.SectionIndex].Items[indexPath.ItemIndex];
        }
    }
}
