/*
 * Flattens a list of sections into the single row index RecyclerView uses. Each section takes one
 * header row, then its items, then one footer row. Subclasses report the section count, rows per
 * section, header and footer text, and the item at an index path. GetIndexPathWithPosition maps a
 * flat position back to a section and item, with sentinels for header and footer. The view holder
 * classes below inflate nothing themselves: they read child views, apply colours from a shared
 * Theme and resubscribe to its StyleChanged event. SwitchViewHolder also syncs a switch with its
 * cell view model in both directions.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using MvvmCross.Plugin.Color.Platforms.Android;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace TorriVo.Droid {
	public abstract class SectionedRecyclerViewAdapter : AndroidX.RecyclerView.Widget.RecyclerView.Adapter {
		/// <summary>
		/// Raised only through InvokeOnItemClicked.
		/// </summary>
		public event EventHandler<ItemClickedEventArgs> OnItemClicked;

		/// <summary>
		/// Also used by subclasses to reach the theme and commands.
		/// </summary>
		protected ITableViewModel ViewModel { get; }
		
		public SectionedRecyclerViewAdapter(ITableViewModel viewModel) {
			this.ViewModel = viewModel;
		}

		public override int ItemCount {
			// Total rows is the sum of RowsInSection over all sections. For example, sections with
			// 3 and 0 items give 5 + 2 = 7. RowsInSection is expected to include the header and
			// footer rows.
			get { return System.Linq.Enumerable.Range(0, this.NumbersOfSections()).Sum(x => this.RowsInSection(x)); }
		}

		/// <summary>
		/// The abstract members form the data contract. RowsInSection must count the header and
		/// footer, and GetItem must accept the negative sentinel item indexes.
		/// </summary>
		public abstract int NumbersOfSections();

		public abstract int RowsInSection(int sectionIndex);

		public abstract string HeaderForSection(int sectionIndex);
		
		public abstract string FooterForSection(int sectionIndex);

		public abstract object GetItem(IndexPath indexPath);

		/// <summary>
		/// With no subscribers the event is simply not raised.
		/// </summary>
		protected virtual void InvokeOnItemClicked(ItemClickedEventArgs e) {
			OnItemClicked?.Invoke(this, e);
		}

		/// <summary>
		/// Walks every section and row in order, counting up until the counter equals position, so
		/// the cost grows with the rows before the position. Row 0 is the header, the last row is
		/// the footer, and row r in between is item r - 1. For example, with two sections of 4 rows
		/// each, position 5 is section 1, row 1, which is item 0.
		/// </summary>
		public IndexPath GetIndexPathWithPosition(int position) {
			IndexPath indexPath = new IndexPath();
			int i = 0;
			for (int s = 0; s < NumbersOfSections(); s++) {
				indexPath.SectionIndex = s;
				for (int r = 0; r < RowsInSection(s); r++) {
					if (r == 0) {
						indexPath.ItemIndex = IndexPath.kHeaderIndex; /* Header */
					}
					else if (r < RowsInSection(s) - 1) {
						indexPath.ItemIndex = r - 1;
					}
					else {
						indexPath.ItemIndex = IndexPath.kFooterIndex; /* Footer */
					}

					if (i == position) {
						// Setting s past the last section ends the outer loop as soon as the inner
						// break runs.
						s = NumbersOfSections(); /* to break the outer loop */
						break;
					}
					i++;
				}
			}

			// A negative position never matches, so the counter ends above it and the method
			// throws IndexOutOfRangeException.
			if (i > position) {
				throw new IndexOutOfRangeException();
			}

			return indexPath;
		}

		/// <summary>
		/// A value type, so each call returns its own copy. ItemIndex is 0 or more for items, or
		/// one of the two negative sentinels.
		/// </summary>
		public struct IndexPath {
			public const int kHeaderIndex = -1;
			public const int kFooterIndex = -2;
			public int SectionIndex { get; set; }
			public int ItemIndex { get; set; }
		}

		public class ItemClickedEventArgs : EventArgs {
			public IndexPath IndexPath { get; set; }
		}
	}

    public class NonRecyclableHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder {
        public NonRecyclableHolder(View itemView) : base(itemView) {
            // Turning off recycling means RecyclerView does not reuse these holders for other
            // positions.
            IsRecyclable = false;
        }
    }

    public class ClickableViewHolder : NonRecyclableHolder {
        public Action ClickAction { get; set; }
        public ClickableViewHolder(View itemView) : base(itemView) {
            // The click handler is attached once, here, and removed in Dispose. Only the current
            // ClickAction runs on a tap.
            ItemView.Click += OnItemClicked;
        }

        private void OnItemClicked(object sender, EventArgs e) {
            ClickAction?.Invoke();
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                ItemView.Click -= OnItemClicked;
            }
            base.Dispose(disposing);
        }
    }

    public class HeaderViewHolder : NonRecyclableHolder {
        private readonly Theme _theme;
        private readonly View _itemView;
        public Android.Widget.TextView Title { get; }

        public HeaderViewHolder(View itemView, Theme theme) : base(itemView) {
            _itemView = itemView;
            Title = itemView.FindViewById<Android.Widget.TextView>(TorriVo.Droid.Resource.Id.label);
            _theme = theme;
            // Colours are applied at once and reapplied whenever the theme raises StyleChanged.
            // The subscription is released in Dispose.
            _theme.StyleChanged += OnThemeStyleChanged;
            OnThemeStyleChanged(_theme.Style);
        }

        void OnThemeStyleChanged(ThemeStyle style) {
            _itemView.SetBackgroundColor(_theme.FooterHeaderBackground.ToNativeColor());
            Title?.SetTextColor(_theme.TableText.ToNativeColor());
        }


        protected override void Dispose(bool disposing) {
            if (disposing) {
                _theme.StyleChanged -= OnThemeStyleChanged;
            }
            base.Dispose(disposing);
        }
    }
    
    public class FooterViewHolder : NonRecyclableHolder {
        private readonly Theme _theme;
        private readonly View _itemView;
        public Android.Widget.TextView Title { get; }

        public FooterViewHolder(View itemView, Theme theme) : base(itemView) {
            _itemView = itemView;
            Title = itemView.FindViewById<Android.Widget.TextView>(TorriVo.Droid.Resource.Id.label);
            _theme = theme;
            _theme.StyleChanged += OnThemeStyleChanged;
            OnThemeStyleChanged(_theme.Style);
        }

        void OnThemeStyleChanged(ThemeStyle style) {
            _itemView.SetBackgroundColor(_theme.FooterHeaderBackground.ToNativeColor());
            // Footer text uses the tertiary text colour, while headers use the table text colour.
            Title?.SetTextColor(_theme.TertiaryText.ToNativeColor());
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                _theme.StyleChanged -= OnThemeStyleChanged;
            }
            base.Dispose(disposing);
        }
    }

    public class SwitchViewHolder : NonRecyclableHolder {
        private readonly Theme _theme;
        private readonly View _itemView;
        private readonly Android.Widget.TextView _text;
        private readonly AndroidX.AppCompat.Widget.SwitchCompat _switch;
        private SwitchCellViewModel _viewModel;

        public SwitchViewHolder(View itemView, Theme theme) : base(itemView) {
            _itemView = itemView;
            _text = itemView.FindViewById<Android.Widget.TextView>(TorriVo.Droid.Resource.Id.text);
            _switch = itemView.FindViewById<AndroidX.AppCompat.Widget.SwitchCompat>(TorriVo.Droid.Resource.Id.switchCompat);
            _theme = theme;
        }

        /// <summary>
        /// Binds the row to a view model. It may be called more than once, and each call leaves
        /// exactly one subscription to the switch, the view model and the theme.
        /// </summary>
        public void SetViewModel(SwitchCellViewModel viewModel) {
            // The handler leaves the view model bound before, so only the current one drives
            // the row.
            if (_viewModel != null)
                _viewModel.PropertyChanged -= OnPropertyChanged;
            _viewModel = viewModel;
            _text.Text = _viewModel.Label;
            // Detaching before setting Checked keeps this programmatic change from writing back
            // into the view model through OnCheckedChange.
            _switch.CheckedChange -= OnCheckedChange;
            _switch.Checked = _viewModel.IsOn;
            _switch.CheckedChange += OnCheckedChange;

            _switch.Enabled = _viewModel.InputEnabled;
            _viewModel.PropertyChanged += OnPropertyChanged;

            // Removing the handler before adding it stops repeated binds from stacking theme
            // subscriptions.
            _theme.StyleChanged -= OnThemeStyleChanged;
            OnThemeStyleChanged(_theme.Style);
            _theme.StyleChanged += OnThemeStyleChanged;
        }

        void OnThemeStyleChanged(ThemeStyle style) {
            _itemView.SetBackgroundColor(_theme.Background.ToNativeColor());
            _text.SetTextColor(_theme.TableText.ToNativeColor());
            // Android uses the first state set that matches. A checked, enabled switch gets the
            // active thumb colour. A checked but disabled switch, or any unchecked switch, gets
            // the disabled colour.
            _switch.ThumbTintList = new List<(int[], Color)> { 
                (new [] { Android.Resource.Attribute.StateChecked, Android.Resource.Attribute.StateEnabled }, _theme.Active),
                (new [] { Android.Resource.Attribute.StateChecked, -Android.Resource.Attribute.StateEnabled }, _theme.Disabled),
                (new [] { -Android.Resource.Attribute.StateChecked }, _theme.Disabled),
            }.ConvertToColorStateList();

            // The track uses the same hues with alpha 110 or 90 out of 255, so it appears
            // translucent behind the thumb.
            _switch.TrackTintList = new List<(int[], Color)> {
                (new [] { Android.Resource.Attribute.StateChecked }, Color.FromArgb(110, _theme.Active)),
                (new [] { -Android.Resource.Attribute.StateChecked }, Color.FromArgb(90, _theme.Disabled))
            }.ConvertToColorStateList();
        }

        void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // Only InputEnabled is mirrored here. Other property changes, including IsOn, do not
            // update the switch after binding.
            switch (e.PropertyName) {
                case nameof(SwitchCellViewModel.InputEnabled):
                    _switch.Enabled = _viewModel.InputEnabled;
                    break;
            }
        }

        void OnCheckedChange(object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs e) {
            // User toggles write straight back to the view model.
            _viewModel.IsOn = _switch.Checked;
        }

        protected override void Dispose(bool disposing) {
            // Releases the theme, switch and view model subscriptions, then disposes the child
            // views this holder looked up.
            if (disposing) {
                _theme.StyleChanged -= OnThemeStyleChanged;
                _switch.CheckedChange -= OnCheckedChange;
                _viewModel.PropertyChanged -= OnPropertyChanged;
                _text.Dispose();
                _switch.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
