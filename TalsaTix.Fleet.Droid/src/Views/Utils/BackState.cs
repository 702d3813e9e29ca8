/*
 * Results HandleBack can return: not handled, handled, or needing a close check.
 */
namespace TalsaTix.Fleet.Droid.Views.Utils
{
    public enum BackState
    {
        NotHandled,
        Handled,
        RequiredCloseCheck
    }
}
