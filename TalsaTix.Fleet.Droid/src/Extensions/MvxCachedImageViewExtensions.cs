using FFImageLoading.Cross;

namespace TalsaTix.Fleet.Droid.Extensions
{
    internal static class MvxCachedImageViewExtensions
    {
        /// <summary>
        /// Binds the asset image.
        /// </summary>
        internal static string BindAssetImage(this MvxCachedImageView item) => "AssetImage";
    }
}
