/*
 * Binds selection rows: items that are not ISelection use the default template, and the "all"
 * option gets its own layout. Asset and driver rows get memory-cached images whose loading and
 * error placeholders come from app resources.
 */
using Android.Content;
using Android.Views;
using FFImageLoading.Cache;
using FFImageLoading.Cross;
using TalsaTix.Fleet.Core;
using TalsaTix.Fleet.Core.ViewModels.Favourites.Assets;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;

namespace TalsaTix.Fleet.Droid
{
    public class SelectionsAdapter : MvxAdapter
    {
        public SelectionsAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
        }
        public override int GetItemViewType(int position)
        {
            return 1;
        }

        public override int ViewTypeCount => 1;

        protected override View GetBindableView(View convertView, object dataContext, ViewGroup parent, int templateId)
        {
            View view = null;
           
            var model = dataContext as ISelection;

            if (model == null)
                return base.GetBindableView(convertView, dataContext, parent, templateId);

            // The "all" entry uses list_selection_item_all and gets none of the image set-up
            // below.
            if (model.AllOption)
            {
                view = base.GetBindableView(convertView, dataContext, parent, Resource.Layout.list_selection_item_all);
            }
            else
            {
                view = base.GetBindableView(convertView, dataContext, parent, templateId);

                if (model is AssetViewModel assetModel)
                {
                    // A blank ImageUrl is replaced with a fixed non-empty string before the image
                    // is loaded.
                    if (string.IsNullOrWhiteSpace(assetModel.ImageUrl)) assetModel.ImageUrl = "google.com";

                    var imageIcon = view.FindViewById<MvxCachedImageView>(Resource.Id.asset_icon);
                    imageIcon.CacheType = CacheType.Memory;

                    string imageFile = "";
                    // The placeholder name is taken from the asset type's image only when the
                    // type, its Image and a non-blank Name are all present; otherwise it stays
                    // empty and the path is just "res:".
                    if (assetModel.AssetType != null && assetModel.AssetType.Image != null && !string.IsNullOrWhiteSpace(assetModel.AssetType.Name))
                    {
                        // Lower-cased, hyphens become underscores and ".jpg" is removed, e.g.
                        // "Truck-Large.jpg" becomes "truck_large" and the path "res:truck_large".
                        imageFile = assetModel.AssetType.Image.ToLower().Replace("-", "_").Replace(".jpg", "");
                    }

                    imageIcon.ErrorPlaceholderImagePath = "res:" + imageFile;
                    imageIcon.LoadingPlaceholderImagePath = "res:" + imageFile;
                }

                // Drivers get the same blank-URL handling as assets, with avatar_big as their
                // fixed placeholder.
                if (model is DriverViewModel driverModel)
                {
                    if (string.IsNullOrWhiteSpace(driverModel.ImageUrl)) driverModel.ImageUrl = "google.com";

                    var imageIcon = view.FindViewById<MvxCachedImageView>(Resource.Id.driver_detail_image_icon);
                    imageIcon.CacheType = CacheType.Memory;

                    imageIcon.ErrorPlaceholderImagePath = "res:avatar_big";
                    imageIcon.LoadingPlaceholderImagePath = "res:avatar_big";
                }

            }
            return view;

        }

    }
}
