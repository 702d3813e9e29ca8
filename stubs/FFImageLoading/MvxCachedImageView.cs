// Stands in for FFImageLoading's views: image views loading their ImagePath through the image service, with loading and error placeholders.
using Android.Content;
using Android.Util;
using Android.Widget;
using FFImageLoading.Cache;

namespace FFImageLoading.Views
{
    public class ImageViewAsync : ImageView
    {
        public ImageViewAsync(Context context) : base(context) { }

        public ImageViewAsync(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace FFImageLoading.Cross
{
    public class MvxCachedImageView : FFImageLoading.Views.ImageViewAsync
    {
        string _imagePath;
        int _generation;

        public MvxCachedImageView(Context context) : base(context) { }

        public MvxCachedImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public CacheType? CacheType { get; set; }
        public string LoadingPlaceholderImagePath { get; set; }
        public string ErrorPlaceholderImagePath { get; set; }
        /// <summary>Whether the last load ended with the image (true), the error placeholder (false), or is still running (null).</summary>
        public bool? Loaded { get; private set; }

        public string ImagePath
        {
            get => _imagePath;
            set
            {
                _imagePath = value;
                Reload();
            }
        }

        public async void Reload()
        {
            var generation = ++_generation;
            Loaded = null;
            var task = new Work.TaskParameter(_imagePath).WithCache(CacheType ?? Cache.CacheType.All);
            if (!string.IsNullOrEmpty(LoadingPlaceholderImagePath)) task.LoadingPlaceholder(LoadingPlaceholderImagePath);
            if (!string.IsNullOrEmpty(ErrorPlaceholderImagePath)) task.ErrorPlaceholder(ErrorPlaceholderImagePath);
            // Only the newest load may change the picture.
            var loaded = await task.IntoAsync(this, () => generation == _generation);
            if (generation == _generation) Loaded = loaded;
        }
    }
}
