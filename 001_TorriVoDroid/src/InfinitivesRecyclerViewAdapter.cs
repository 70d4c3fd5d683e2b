/*
 * Maps the sections of InfinitivesViewModel onto the configuration adapter's header, item and
 * footer rows.
 */
using Android.Views;
using TorriVo.Core.ViewModels;

namespace TorriVo.Droid {
	public class InfinitivesRecyclerViewAdapter : ConfigurationRecyclerViewAdapter {
		private readonly InfinitivesViewModel _viewModel;

		public InfinitivesRecyclerViewAdapter(InfinitivesViewModel viewModel) : base(viewModel) {
			_viewModel = viewModel;
		}

        public override int NumbersOfSections() {
            return _viewModel.Sections.Count;
        }
        public override int RowsInSection(int sectionIndex) {
            // Two rows are added for the header and footer. A section with no items still shows
            // those two rows.
            return _viewModel.Sections[sectionIndex].Items.Count + 2;
        }
        public override string HeaderForSection(int sectionIndex) {
            return _viewModel.Sections[sectionIndex].Header;
        }
        public override string FooterForSection(int sectionIndex) {
            return _viewModel.Sections[sectionIndex].Footer;
        }
        public override object GetItem(IndexPath indexPath) {
            // Negative item indexes mark the header and footer, which have no item, so they return
            // null.
            return indexPath.ItemIndex >= 0 ? _viewModel.Sections[indexPath.SectionIndex].Items[indexPath.ItemIndex] : null;
        }
    }
}
