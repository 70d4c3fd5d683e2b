/*
 * Adds a cell selection command to the themed view model contract.
 */
using MvvmCross.Commands;

namespace TorriVo.Core.ViewModels
{
    public interface ITableViewModel : IThemedViewModel
    {
        MvxCommand<object> OnCellSelectionCommand { get; }
    }

}
