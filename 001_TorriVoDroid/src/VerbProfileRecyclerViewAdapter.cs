/*
 * Feeds a sectioned RecyclerView from VerbProfileViewModel sections, where each section
 * contributes a header slot, its items and a footer slot. GetItemViewType turns the base class's
 * index path (item index -1 for header, -2 for footer) into an ItemType; OnCreateViewHolder
 * inflates one layout per type, and OnBindViewHolder fills the holder from the section's item.
 * Verb and translation holders subscribe to theme style changes, and verb holders also to
 * exclusion changes, so rows restyle without being rebound; each holder removes its handlers
 * before adding them again and again in Dispose.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using MvvmCross.Plugin.Color.Platforms.Android;

namespace TorriVo.Droid
{
    public class VerbProfileRecyclerViewAdapter : SectionedRecyclerViewAdapter
    {
        /// <summary>
        /// Same view model passed to the base class; every section lookup below reads its Sections
        /// list.
        /// </summary>
        private readonly VerbProfileViewModel _viewModel;

        public VerbProfileRecyclerViewAdapter(VerbProfileViewModel viewModel) : base(viewModel)
        {
            _viewModel = viewModel;
        }

        /// <summary>
        /// A null Sections list yields zero sections instead of throwing.
        /// </summary>
        public override int NumbersOfSections() => _viewModel.Sections?.Count ?? 0;

        /// <summary>
        /// Two extra rows for the header and footer slots, e.g. a section with 5 items reports 7
        /// rows.
        /// </summary>
        public override int RowsInSection(int sectionIndex) => _viewModel.Sections[sectionIndex].Items.Count + 2;

        public override string HeaderForSection(int sectionIndex) => _viewModel.Sections[sectionIndex].Header;

        public override string FooterForSection(int sectionIndex) => _viewModel.Sections[sectionIndex].Footer;

        /// <summary>
        /// Each ItemType maps to its own layout and holder; Error or any unlisted value returns
        /// null.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch ((ItemType)viewType)
            {
                case ItemType.EmptyPlaceholder:
                    // The placeholder reuses HeaderViewHolder but with the table header layout
                    // rather than the section header one.
                    var emptyPlaceholderItemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.cell_verb_table_header, parent, false);
                    return new HeaderViewHolder(emptyPlaceholderItemView, _viewModel.Theme);

                case ItemType.Header:
                    var headerItemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.cell_verb_table_section_header, parent, false);
                    return new HeaderViewHolder(headerItemView, _viewModel.Theme);

                case ItemType.Footer:
                    var footerItemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.cell_verb_table_section_footer, parent, false);
                    return new FooterViewHolder(footerItemView, _viewModel.Theme);

                case ItemType.Verb:
                    var cellItemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.cell_verb_table, parent, false);
                    return new VerbViewHolder(cellItemView, _viewModel.Theme);

                case ItemType.Switch:
                    var switchItemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.cell_verb_table_switch, parent, false);
                    return new SwitchViewHolder(switchItemView, _viewModel.Theme);

                case ItemType.Translation:
                    var translationItemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.cell_verb_table_translation, parent, false);
                    return new TranslationViewHolder(translationItemView, _viewModel.Theme);
            }
            return null;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var indexPath = GetIndexPathWithPosition(position);
            var itemType = (ItemType)GetItemViewType(position);
            // Null for header and footer slots, whose item index is negative.
            var item = GetItem(indexPath);

            // EmptyPlaceholder has no case here, so placeholder rows keep their inflated content.
            switch (itemType)
            {
                case ItemType.Header:
                    var headerViewHolder = holder as HeaderViewHolder;
                    if (headerViewHolder.Title != null)
                    {
                        headerViewHolder.Title.Text = _viewModel.Sections[indexPath.SectionIndex].Header;
                    }
                    break;

                case ItemType.Footer:
                    var footerViewHolder = holder as FooterViewHolder;
                    if (footerViewHolder.Title != null)
                    {
                        footerViewHolder.Title.Text = FooterForSection(indexPath.SectionIndex);
                    }
                    break;

                case ItemType.Verb:
                    var verbCell = holder as VerbViewHolder;
                    // Captures this bind's index path; a recycled holder gets a new action on its
                    // next bind.
                    verbCell.ClickAction = () => InvokeOnItemClicked(
                        new ItemClickedEventArgs { IndexPath = indexPath }
                        );
                    // A direct cast, since GetItemViewType classes every item that is neither a
                    // switch nor a translation as a verb.
                    var verbViewModel = (VerbProfileCellViewModel)item;
                    verbCell.SetViewModel(verbViewModel);
                    break;

                case ItemType.Switch:
                    var switchCell = holder as SwitchViewHolder;
                    switchCell.SetViewModel(item as SwitchCellViewModel);
                    break;

                case ItemType.Translation:
                    var translationCell = holder as TranslationViewHolder;
                    translationCell.SetViewModel(item as TranslationCellViewModel);
                    break;
            }
        }

        public override int GetItemViewType(int position)
        {
            var indexPath = GetIndexPathWithPosition(position);

            // Header, or empty placeholder for the first section.
            if (indexPath.ItemIndex == -1)
            {
                // The first section shows no header: section 0 gets a placeholder, section 1 and
                // later get a Header.
                return indexPath.SectionIndex != 0 ? (int)ItemType.Header : (int)ItemType.EmptyPlaceholder;
            }
            // Footer
            if (indexPath.ItemIndex == -2)
            {
                // A section whose footer is null gets a placeholder row in the footer slot.
                return FooterForSection(indexPath.SectionIndex) != null ? (int)ItemType.Footer : (int)ItemType.EmptyPlaceholder;
            }

            // The item's runtime type decides the row; anything not a switch or translation cell
            // falls back to Verb.
            var item = GetItem(indexPath);
            if (item is SwitchCellViewModel)
            {
                return (int)ItemType.Switch;
            }
            else if (item is TranslationCellViewModel)
            {
                return (int)ItemType.Translation;
            }
            else
            {
                return (int)ItemType.Verb;
            }
        }

        public override object GetItem(IndexPath indexPath)
        {
            // Negative item indexes stand for header and footer slots and return null.
            return indexPath.ItemIndex >= 0 ? _viewModel.Sections[indexPath.SectionIndex].Items[indexPath.ItemIndex] : null;
        }

        /// <summary>
        /// The int values (Error 0 through Translation 6) are what GetItemViewType returns and
        /// OnCreateViewHolder casts back.
        /// </summary>
        public enum ItemType { Error, EmptyPlaceholder, Header, Footer, Verb, Switch, Translation }

        /// <summary>
        /// Clickable verb row whose colors and strikethrough follow both the theme and the view
        /// model's exclusion state.
        /// </summary>
        internal class VerbViewHolder : ClickableViewHolder
        {
            private readonly Theme _theme;

            private VerbProfileCellViewModel _viewModel;

            public TextView Pronoun { get; }
            public TextView Conjugation { get; }

            public VerbViewHolder(View itemView, Theme theme)
                : base(itemView)
            {
                Pronoun = itemView.FindViewById<TextView>(Resource.Id.pronoun);
                Conjugation = itemView.FindViewById<TextView>(Resource.Id.conjugation);
                _theme = theme;
            }

            /// <summary>
            /// Both read the bound view model, so they are valid only after SetViewModel.
            /// </summary>
            public bool CanBeSwiped => _viewModel.CanBeExcluded;
            public string ExcludeRestoreLabel => _viewModel.ExcludeRestoreLabel;

            public void SetViewModel(VerbProfileCellViewModel viewModel)
            {
                // The handler leaves the view model bound before, so a recycled row follows only
                // its current one.
                if (_viewModel != null)
                    _viewModel.ExclusionChanged -= OnExclusionChanged;
                _viewModel = viewModel;

                Pronoun.Text = _viewModel.PronounLabel;
                Conjugation.Text = _viewModel.ConjugatedVerb;

                // Removing before adding keeps at most one handler when the holder is bound again
                // to the same theme.
                _theme.StyleChanged -= OnThemeStyleChanged;
                // Applies colors and strikethrough at once, before the handlers are attached for
                // later changes.
                UpdateStyle();

                _viewModel.ExclusionChanged += OnExclusionChanged;
                _theme.StyleChanged += OnThemeStyleChanged;
            }

            private void OnThemeStyleChanged(ThemeStyle style)
            {
                UpdateStyle();
            }

            private void OnExclusionChanged(object sender, bool e)
            {
                UpdateStyle();
            }

            private void UpdateStyle()
            {
                // Background comes from the cell view model, pronoun color from the theme and verb
                // color from the view model.
                ItemView.SetBackgroundColor(_viewModel.BackgroundColor.ToNativeColor());

                Pronoun.SetTextColor(_theme.SecondaryText.ToNativeColor());
                Conjugation.SetTextColor(_viewModel.VerbColor.ToNativeColor());
                // Strikethrough is set or cleared on both views every time, so a recycled row
                // never keeps a previous row's state.
                if (_viewModel.IsExcluded)
                {
                    Pronoun.PaintFlags |= PaintFlags.StrikeThruText;
                    Conjugation.PaintFlags |= PaintFlags.StrikeThruText;
                }
                else
                {
                    Pronoun.PaintFlags &= ~PaintFlags.StrikeThruText;
                    Conjugation.PaintFlags &= ~PaintFlags.StrikeThruText;
                }
            }

            /// <summary>
            /// Detaches both handlers so the theme and view model stop calling into a disposed
            /// holder.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    Pronoun?.Dispose();
                    Conjugation?.Dispose();
                    _theme.StyleChanged -= OnThemeStyleChanged;
                    _viewModel.ExclusionChanged -= OnExclusionChanged;
                }
                base.Dispose(disposing);
            }
        }
        /// <summary>
        /// Read-only translation row that restyles itself when the theme style changes.
        /// </summary>
        internal class TranslationViewHolder : NonRecyclableHolder
        {
            private readonly Theme _theme;
            private readonly View _itemView;
            private readonly TextView _text;

            private TranslationCellViewModel _viewModel;

            public TranslationViewHolder(View itemView, Theme theme)
                : base(itemView)
            {
                _theme = theme;
                _itemView = itemView;
                _text = itemView.FindViewById<TextView>(Resource.Id.translation);
            }

            public void SetViewModel(TranslationCellViewModel viewModel)
            {
                _viewModel = viewModel;
                _text.Text = _viewModel.Label;

                // Removing before adding keeps a single handler when the holder is bound again.
                _theme.StyleChanged -= OnThemeStyleChanged;
                // Calls the handler directly to apply current colors; the style argument is not
                // read by it.
                OnThemeStyleChanged(_theme.Style);

                _theme.StyleChanged += OnThemeStyleChanged;
            }

            private void OnThemeStyleChanged(ThemeStyle style)
            {
                _itemView.SetBackgroundColor(_theme.Background.ToNativeColor());
                _text.SetTextColor(_theme.TableText.ToNativeColor());
            }

            /// <summary>
            /// Unsubscribes from the theme before releasing the text view.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    _theme.StyleChanged -= OnThemeStyleChanged;
                    _text?.Dispose();
                }
                base.Dispose(disposing);
            }
        }

    }
}
