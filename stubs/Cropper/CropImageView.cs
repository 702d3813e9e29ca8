// Stands in for Android Image Cropper: the crop view loads the image, keeps a centred crop window at the fixed aspect ratio and crops it.
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Widget;
using Uri = Android.Net.Uri;

namespace Com.Theartofdev.Edmodo.Cropper
{
    public class CropImageView : ImageView
    {
        Bitmap _bitmap;
        int _aspectX = 1, _aspectY = 1;

        public CropImageView(Context context) : base(context) { }

        public CropImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public Uri ImageUri { get; private set; }
        public bool IsFixAspectRatio { get; private set; }
        public int RotatedDegrees { get; set; }
        public Rect WholeImageRect => _bitmap == null ? null : new Rect(0, 0, _bitmap.Width, _bitmap.Height);

        /// <summary>The crop window: the whole image, or its largest centred part at the fixed aspect ratio.</summary>
        public Rect CropRect
        {
            get
            {
                if (_bitmap == null) return null;
                int w = _bitmap.Width, h = _bitmap.Height;
                if (!IsFixAspectRatio) return new Rect(0, 0, w, h);
                // This window is fixed, since this view takes no touches, whereas the library lets
                // the user drag it. For a 400x300 image at 1:1, cw = min(400, 300) = 300 and ch =
                // min(300, 400) = 300, giving (50, 0, 350, 300).
                int cw = Math.Min(w, h * _aspectX / _aspectY), ch = Math.Min(h, w * _aspectY / _aspectX);
                return new Rect((w - cw) / 2, (h - ch) / 2, (w - cw) / 2 + cw, (h - ch) / 2 + ch);
            }
        }

        public event EventHandler<CropImageCompleteEventArgs> CropImageComplete;

        public void SetFixedAspectRatio(bool fixAspectRatio) => IsFixAspectRatio = fixAspectRatio;

        public void SetAspectRatio(int aspectRatioX, int aspectRatioY)
        {
            // Ratios of zero or less become 1 here, where the library throws instead.
            _aspectX = Math.Max(1, aspectRatioX);
            _aspectY = Math.Max(1, aspectRatioY);
            IsFixAspectRatio = true;
        }

        public float[] GetCropPoints()
        {
            var r = CropRect;
            return r == null ? new float[8] : new float[] { r.Left, r.Top, r.Right, r.Top, r.Right, r.Bottom, r.Left, r.Bottom };
        }

        /// <summary>An unreadable file leaves the view empty.</summary>
        public void SetImageUriAsync(Uri uri)
        {
            ImageUri = uri;
            Task.Run(() =>
            {
                var bitmap = uri?.Path == null ? null : BitmapFactory.DecodeFile(uri.Path);
                new Handler(Looper.MainLooper).Post(() =>
                {
                    if (ImageUri != uri) return;
                    _bitmap = bitmap;
                    if (bitmap != null) SetImageBitmap(bitmap);
                });
            });
        }

        public void GetCroppedImageAsync(int reqWidth, int reqHeight)
        {
            var rect = CropRect;
            var source = _bitmap;
            new Handler(Looper.MainLooper).Post(() =>
            {
                Bitmap cropped = null;
                Exception error = null;
                try
                {
                    if (source == null) throw new InvalidOperationException("no image to crop");
                    cropped = Bitmap.CreateBitmap(source, rect.Left, rect.Top, rect.Width(), rect.Height());
                    // This scales to exactly reqWidth by reqHeight even when that changes the
                    // shape, and RotatedDegrees never touches the pixels, unlike the library,
                    // which by default fits inside that size and applies the rotation.
                    if (reqWidth > 0 && reqHeight > 0) cropped = Bitmap.CreateScaledBitmap(cropped, reqWidth, reqHeight, true);
                }
                catch (Exception e)
                {
                    error = e;
                }
                CropImageComplete?.Invoke(this, new CropImageCompleteEventArgs(new CropResult
                {
                    OriginalUri = ImageUri, Bitmap = cropped, Error = error, CropPoints = GetCropPoints(),
                    CropRect = rect, Rotation = RotatedDegrees, WholeImageRect = WholeImageRect, SampleSize = 1,
                }));
            });
        }

        public class CropResult : Java.Lang.Object
        {
            public Uri OriginalUri { get; set; }
            public Bitmap Bitmap { get; set; }
            public Uri Uri { get; set; }
            public Exception Error { get; set; }
            public float[] CropPoints { get; set; }
            public Rect CropRect { get; set; }
            public int Rotation { get; set; }
            public Rect WholeImageRect { get; set; }
            public int SampleSize { get; set; }
        }

        public class CropImageCompleteEventArgs(CropResult p1) : EventArgs
        {
            public CropResult P1 { get; } = p1;
        }
    }

    public static class CropImage
    {
        public class ActivityResult : CropImageView.CropResult, IParcelable
        {
            public ActivityResult(Uri originalUri, Uri uri, Exception error, float[] cropPoints, Rect cropRect,
                int rotation, Rect wholeImageRect, int sampleSize)
            {
                (OriginalUri, Uri, Error, CropPoints, CropRect) = (originalUri, uri, error, cropPoints, cropRect);
                (Rotation, WholeImageRect, SampleSize) = (rotation, wholeImageRect, sampleSize);
            }
        }
    }
}
