/*
 * Supplies the section data for the filters list from FiltersViewModel.Sections to the
 * configuration adapter.
 */
using Android.Views;
using TorriVo.Core.ViewModels;

namespace TorriVo.Droid {
	public class FiltersRecyclerViewAdapter : ConfigurationRecyclerViewAdapter {
		private readonly FiltersViewModel _viewModel;

		public FiltersRecyclerViewAdapter(FiltersViewModel viewModel) : base(viewModel) {
			_viewModel = viewModel;
		}

        public override int NumbersOfSections() {
            return _viewModel.Sections.Count;
        }
        public override int RowsInSection(int sectionIndex) {
            // Two extra rows per section hold the header and footer. For example, 3 items give 5
            // rows: header, items 0 to 2, then footer.
            return _viewModel.Sections[sectionIndex].Items.Count + 2;
        }
        public override string HeaderForSection(int sectionIndex) {
            return _viewModel.Sections[sectionIndex].Header;
        }
        public override string FooterForSection(int sectionIndex) {
            return _viewModel.Sections[sectionIndex].Footer;
        }

        public override object GetItem(IndexPath indexPath) {
            // The header (-1) and footer (-2) sentinels have no backing item, so they map to null.
            return indexPath.ItemIndex >= 0 ? _viewModel.Sections[indexPath.SectionIndex].Items[indexPath.ItemIndex] : null;
        }

	}
}
