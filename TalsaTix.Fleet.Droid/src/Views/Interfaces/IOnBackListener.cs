/*
 * Lets a screen report how it dealt with a back press.
 */
using TalsaTix.Fleet.Droid.Views.Utils;

namespace TalsaTix.Fleet.Droid.Views.Interfaces
{
    public interface IOnBackListener
    {
        BackState HandleBack();
    }
}
