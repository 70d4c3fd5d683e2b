/*
 * Serves ConfigurationRecyclerViewAdapter the layout of a settings view model: section and row
 * counts, header and footer texts, and the item at an index path, each read through the sections
 * delegate on every call. Binding a time row gives its holder the device's 12/24-hour setting and
 * a click action that calls the page's callback.
 */
using System;
using System.Collections.Generic;
using Android.Text.Format;
using TorriVo.Core.ViewModels;

namespace TorriVo.Droid {
	/// <summary>
	/// Rows of a settings page whose view model lists them in sections, each section with a header
	/// and a footer row. A tap on a time row is handed to the page.
	/// </summary>
	public class SectionsRecyclerViewAdapter : ConfigurationRecyclerViewAdapter {
		private readonly Func<List<SectionViewModel>> _sections;
		private readonly Action<TimeInputCellViewModel> _onTimeTapped;

		public SectionsRecyclerViewAdapter(ITableViewModel viewModel, Func<List<SectionViewModel>> sections, Action<TimeInputCellViewModel> onTimeTapped = null) : base(viewModel) {
			_sections = sections;
			_onTimeTapped = onTimeTapped;
		}

        public override int NumbersOfSections() {
            return _sections().Count;
        }
        public override int RowsInSection(int sectionIndex) {
            // Two rows beyond the items, for header and footer: a section of 3 items has 5 rows.
            return _sections()[sectionIndex].Items.Count + 2;
        }
        public override string HeaderForSection(int sectionIndex) {
            return _sections()[sectionIndex].Header;
        }
        public override string FooterForSection(int sectionIndex) {
            return _sections()[sectionIndex].Footer;
        }
        public override object GetItem(IndexPath indexPath) {
            // Any negative item index returns null instead of indexing the list.
            return indexPath.ItemIndex >= 0 ? _sections()[indexPath.SectionIndex].Items[indexPath.ItemIndex] : null;
        }

        protected override void OnDidBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, object item, ItemType itemType) {
            if (holder is TimeInputViewHolder timeHolder && item is TimeInputCellViewModel timeCell) {
                timeHolder.Is24HourFormat = DateFormat.Is24HourFormat(timeHolder.ItemView.Context);
                // Set on every bind, so a recycled holder calls back with the row it now shows;
                // with no callback the tap does nothing.
                timeHolder.ClickAction = () => _onTimeTapped?.Invoke(timeCell);
            }
        }
	}
}
