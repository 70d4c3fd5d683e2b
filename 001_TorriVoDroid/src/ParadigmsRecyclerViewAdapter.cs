/*
 * Maps the sections of ParadigmsViewModel onto the configuration adapter's header, item and footer
 * rows.
 */
using Android.Views;
using TorriVo.Core.ViewModels;

namespace TorriVo.Droid {
	public class ParadigmsRecyclerViewAdapter : ConfigurationRecyclerViewAdapter {
		private readonly ParadigmsViewModel _viewModel;

		public ParadigmsRecyclerViewAdapter(ParadigmsViewModel viewModel) : base(viewModel) {
			_viewModel = viewModel;
		}

        public override int NumbersOfSections() {
            return _viewModel.Sections.Count;
        }
        public override int RowsInSection(int sectionIndex) {
            // The count includes one header row and one footer row, so 2 items yield 4 rows.
            return _viewModel.Sections[sectionIndex].Items.Count + 2;
        }
        public override string HeaderForSection(int sectionIndex) {
            return _viewModel.Sections[sectionIndex].Header;
        }
        public override string FooterForSection(int sectionIndex) {
            return _viewModel.Sections[sectionIndex].Footer;
        }
        public override object GetItem(IndexPath indexPath) {
            // Header (-1) and footer (-2) sentinel indexes return null instead of indexing the
            // item list.
            return indexPath.ItemIndex >= 0 ? _viewModel.Sections[indexPath.SectionIndex].Items[indexPath.ItemIndex] : null;
        }
    }
}
