using FFImageLoading.Cross;

namespace TalsaTix.Fleet.Droid.Extensions
{
    internal static class MvxCachedImageViewExtensions
    {
        /// <summary>
        /// Assets the image.
        /// </summary>
        internal static string BindAssetImage(this MvxCachedImageView item) => "AssetImage";
    }
}
