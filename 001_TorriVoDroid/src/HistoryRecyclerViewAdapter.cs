/*
 * Feeds the history screen's RecyclerView from a HistoryViewModel organised in sections. The
 * sectioned base turns each flat position into an index path, in which every section has a header
 * row, its items and a footer row, with header and footer marked by item indices -1 and -2.
 * GetItemViewType picks a cell kind from that path, OnCreateViewHolder inflates the matching
 * layout, and OnBindViewHolder fills it with section text, a record or an action view model.
 * Record rows style themselves from the shared theme and restyle when its style changes.
 */
using System;
using System.Collections.Generic;
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Plugin.Color.Platforms.Android;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;

namespace TorriVo.Droid
{
    /// <summary>
    /// Recycler view adapter which sets up the data binding source.
    /// </summary>
    public class HistoryRecyclerViewAdapter : SectionedRecyclerViewAdapter
    {
        /// <summary>
        /// Source of all sections, headers, footers and items, and of the theme handed to every
        /// holder.
        /// </summary>
        private readonly HistoryViewModel _viewModel;

        public HistoryRecyclerViewAdapter(HistoryViewModel viewModel) : base(viewModel)
        {
            _viewModel = viewModel;
        }

        #region Adapter Headers Cells

        /// <summary>
        /// A null section list counts as zero sections, so an unloaded view model shows an empty
        /// list.
        /// </summary>
        public override int NumbersOfSections() => _viewModel.Sections?.Count ?? 0;

        /// <summary>
        /// Two extra rows per section hold the header and footer: a section with 3 items reports 5
        /// rows.
        /// </summary>
        public override int RowsInSection(int sectionIndex) => _viewModel.Sections[sectionIndex].Items.Count + 2;

        public override string HeaderForSection(int sectionIndex) => _viewModel.Sections[sectionIndex].Header;

        public override string FooterForSection(int sectionIndex) => _viewModel.Sections[sectionIndex].Footer;

        #endregion Adapter Headers Cells

        #region Adapter View Cells

        /// <summary>
        /// Maps each view type from GetItemViewType to its layout and holder; an empty footer gets
        /// a spacer cell wrapped in a HeaderViewHolder, and any other value, Error included, yields
        /// null.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch ((ItemType)viewType)
            {
                case ItemType.EmptyPlaceholder:
                {
                    View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.spacer_cell, parent, false);
                    return new HeaderViewHolder(view, _viewModel.Theme);
                }
                case ItemType.Header:
                {
                    View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.title_cell, parent, false);
                    return new HeaderViewHolder(view, _viewModel.Theme);
                }
                case ItemType.Footer:
                {
                    View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.footer_cell, parent, false);
                    return new FooterViewHolder(view, _viewModel.Theme);
                }
                case ItemType.Record:
                {
                    View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.history_cell, parent, false);
                    return new RecordViewHolder(view, _viewModel.Theme);
                }
                case ItemType.Action:
                {
                    View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.action_cell, parent, false);
                    return new ActionViewHolder(view, ViewModel.Theme);
                }
                default: return null;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The holder casts below rely on the holder having been created for the view type
            // worked out from this same position.
            var indexPath = GetIndexPathWithPosition(position);
            var itemType = (ItemType)GetItemViewType(position);
            var item = GetItem(indexPath);

            switch (itemType)
            {
                case ItemType.Header:
                {
                    var headerHolder = holder as HeaderViewHolder;
                    // Header text is written only when the inflated layout holds a Title view.
                    if (headerHolder.Title != null)
                    {
                        headerHolder.Title.Text = _viewModel.Sections[indexPath.SectionIndex].Header;
                    }
                    break;
                }
                case ItemType.Footer:
                {
                    var footerHolder = holder as FooterViewHolder;
                    if (footerHolder.Title != null)
                    {
                        footerHolder.Title.Text = FooterForSection(indexPath.SectionIndex);
                    }
                    break;
                }
                case ItemType.Record:
                {
                    var historyHolder = holder as RecordViewHolder;
                    var record = item as HistoryRecord;
                    // The record's verb form becomes the row text and its health sets the star
                    // icons in RecordViewHolder.Setup.
                    historyHolder.Setup(record.VerbForm, record.NewHealth);
                    break;
                }
                case ItemType.Action:
                {
                    var buttonsHolder = holder as ActionViewHolder;
                    buttonsHolder.SetViewModel(item as ActionCellViewModel);
                    break;
                }
                // EmptyPlaceholder rows land here, so the spacer cell gets no data.
                default: break;
            }
        }

        #endregion Adapter View Cells

        #region Adapter View Cells Type

        /// <summary>
        /// Item index -1 gives Header, -2 gives Footer or, when the section's footer is null,
        /// EmptyPlaceholder; a real item is Action if it is an ActionCellViewModel and Record
        /// otherwise.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            var indexPath = GetIndexPathWithPosition(position);

            // Header row
            if (indexPath.ItemIndex == -1)
                return (int)ItemType.Header;
            else if (indexPath.ItemIndex == -2)
            {
                var footer = FooterForSection(indexPath.SectionIndex);
                // Placeholder view for empty footer
                if (footer == null)
                    return (int)ItemType.EmptyPlaceholder;

                // Footer row
                return (int)ItemType.Footer;
            }

            var itemObj = GetItem(indexPath);

            if (itemObj is ActionCellViewModel)
            {
                return (int)ItemType.Action;
            }

            return (int)ItemType.Record;
        }

        /// <summary>
        /// Only non-negative item indices point into a section's Items; header and footer rows
        /// return null.
        /// </summary>
        public override object GetItem(IndexPath indexPath)
        {
            if (indexPath.ItemIndex >= 0)
            {
                return _viewModel.Sections[indexPath.SectionIndex].Items[indexPath.ItemIndex];
            }

            return null;
        }

        /// <summary>
        /// Values are handed to RecyclerView as int view types; GetItemViewType never returns
        /// Error.
        /// </summary>
        public enum ItemType
        {
            Error = 0,
            EmptyPlaceholder = 1,
            Header = 2,
            Footer = 3,
            Record = 4,
            Action = 5,
        }

        #endregion Adapter View Cells Type

        #region Recipe

        /// <summary>
        /// Row for one history record: the verb form text and four stars for health, coloured from
        /// the shared theme.
        /// </summary>
        public class RecordViewHolder : NonRecyclableHolder
        {
            /// <summary>
            /// The holder subscribes to this theme's StyleChanged event and unsubscribes on
            /// disposal.
            /// </summary>
            private readonly Core.Theme _theme;

            private readonly View _itemView;
            private readonly TextView _text;
            /// <summary>
            /// Stars in display order, star_1 first; Setup and the styling loop both assume exactly
            /// four.
            /// </summary>
            private readonly List<ImageView> _stars;

            public RecordViewHolder(View itemView, Theme theme) : base(itemView)
            {
                _theme = theme;
                _itemView = itemView;
                _text = itemView.FindViewById<TextView>(Resource.Id.verb);
                _stars = new List<ImageView>
                {
                    itemView.FindViewById<ImageView>(Resource.Id.star_1),
                    itemView.FindViewById<ImageView>(Resource.Id.star_2),
                    itemView.FindViewById<ImageView>(Resource.Id.star_3),
                    itemView.FindViewById<ImageView>(Resource.Id.star_4),
                };
            }

            public void Setup(string verbForm, uint health)
            {
                _text.Text = verbForm;

                // health indication
                for (int i = 0; i < 4; i++)
                {
                    // full is the count of lit half-stars, 8 minus health, so lower health shows
                    // more stars: health 1 gives 7, making stars 0 to 2 full and star 3 half;
                    // health 4 gives 4, two full then two empty; health 8 gives 0, all empty.
                    uint full = 7u - health + 1;
                    var star = _stars[i];
                    // Star i covers half-star slots 2i and 2i+1; it is empty once its first slot
                    // is at or past full, and half when only its first slot is lit.
                    if (i * 2 >= full)
                    {
                        // empty
                        star.SetImageResource(Resource.Drawable.empty);
                    }
                    else if (i * 2 + 1 == full)
                    {
                        // half
                        star.SetImageResource(Resource.Drawable.half);
                    }
                    else
                    {
                        // full
                        star.SetImageResource(Resource.Drawable.full);
                    }
                }

                // Styling
                _theme.StyleChanged -= OnThemeStyleChanged;
                // Together with the removal above this keeps exactly one subscription when Setup
                // runs again on the same holder; the direct call applies the current style at
                // once.
                OnThemeStyleChanged(_theme.Style);
                _theme.StyleChanged += OnThemeStyleChanged;
            }

            /// <summary>
            /// Ignores the style argument and reads background, text and star tint colours straight
            /// from the theme.
            /// </summary>
            private void OnThemeStyleChanged(ThemeStyle style)
            {
                _itemView.SetBackgroundColor(_theme.Background.ToNativeColor());
                _text.SetTextColor(_theme.TableText.ToNativeColor());

                for (int i = 0; i < 4; i++)
                {
                    _stars[i].ImageTintList = ColorStateList.ValueOf(_theme.SecondaryText.ToNativeColor());
                }
            }

            /// <summary>
            /// Unsubscribing stops the theme's event from keeping the disposed holder reachable and
            /// calling into its disposed views.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    _theme.StyleChanged -= OnThemeStyleChanged;
                    _text.Dispose();
                    _stars.ForEach(x => x.Dispose());
                    _stars.Clear();
                }
                base.Dispose(disposing);
            }
        }

        #endregion Recipe
    }
}
