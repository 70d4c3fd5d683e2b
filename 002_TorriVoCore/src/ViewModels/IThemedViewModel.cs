/*
 * Requires implementing view models to expose a read-only Theme property.
 */
namespace TorriVo.Core.ViewModels
{
    public interface IThemedViewModel
    {
        Theme Theme { get; }
    }

}
