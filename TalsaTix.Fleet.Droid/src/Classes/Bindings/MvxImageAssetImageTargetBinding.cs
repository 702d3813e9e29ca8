/*
 * Loads a favourite's image into a cached image view, with a bundled resource as the loading and
 * error placeholder. Drivers use the fixed "avatar_big" resource. Assets derive the resource name
 * from their asset type's image name.
 */
using FFImageLoading.Cross;
using TalsaTix.Fleet.Core.ViewModels.Favourites;
using MvvmCross;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding.Target;
using System;
using System.Diagnostics;

namespace TalsaTix.Fleet.Droid.Classes.Bindings
{
    internal class MvxImageAssetImageTargetBinding : MvxAndroidTargetBinding<MvxCachedImageView, FavouriteViewModel>
    {
        internal const string BindingName = "AssetImage";

        internal MvxImageAssetImageTargetBinding(MvxCachedImageView target) : base(target)
        {
        }

        internal static IMvxPluginTargetBindingFactory Create()
        {
            return new MvxCustomBindingFactory<MvxCachedImageView>(BindingName, imageView => new MvxImageAssetImageTargetBinding(imageView));
        }

        protected override void SetValueImpl(MvxCachedImageView target, FavouriteViewModel value)
        {
            // A null favourite leaves the view untouched.
            if (value == null)
                return;

            string imageName = "";
            
            if(value.IsDriver)
                imageName = "avatar_big";
            else if (value.AssetType != null && !string.IsNullOrWhiteSpace(value.AssetType.Image))
                imageName = value.AssetType.Image.ToLower().Replace("-", "_").Replace(".jpg", "");
            
            // The placeholder paths are set and reloaded on the current top activity's UI thread.
            Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity.RunOnUiThread(() =>
            {
                target.ErrorPlaceholderImagePath = "res:" + imageName;
                target.LoadingPlaceholderImagePath = "res:" + imageName;
                target.Reload();
            });

            if (value.ImageUrl == null)
            {
                target.ImagePath = "google.com";
                return;
            }

            target.ImagePath = value.ImageUrl;
        }
    }
}
