namespace TalsaTix.Fleet.Droid.Helpers
{
    /// <summary>
    /// Imported statically by the video and trail position screens; they call none of its members.
    /// </summary>
    public static class CollapsedActionButtonHelper
    {
    }
}
