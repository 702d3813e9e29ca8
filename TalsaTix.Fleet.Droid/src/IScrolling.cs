/*
 * Exposes a scrolling flag alongside the view model it belongs to.
 */
using TalsaTix.Fleet.Core.ViewModels;

namespace TalsaTix.Fleet.Droid
{
    public interface IScrolling
    {
        bool IsScrolling { get; set; }
        ITalsatixViewModel ViewModel { get; }
    }
}
