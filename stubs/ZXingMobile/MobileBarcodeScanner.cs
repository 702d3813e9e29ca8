// Stands in for ZXing.Net.Mobile (ZXing.Mobile): the camera scanner; the camera is a device, so a host or test shows it barcodes through BarcodeCamera.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public static MobileBarcodeScanningOptions Default => new MobileBarcodeScanningOptions();

        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
        public bool? TryHarder { get; set; }
        public bool? AutoRotate { get; set; }

        /// <summary>Any format for an empty list; All_1D stands for every one-dimensional format.</summary>
        internal bool Accepts(BarcodeFormat format) => PossibleFormats.Count == 0 || PossibleFormats.Any(f => (f & format) == format);
    }

    /// <summary>The device camera: a barcode shown to it reaches the scanner that is running, or waits for the next scan.</summary>
    public static class BarcodeCamera
    {
        static readonly Queue<Result> _pending = new Queue<Result>();
        internal static MobileBarcodeScanner Active;

        public static bool IsScanning => Active != null;

        public static void Show(string text, BarcodeFormat format = BarcodeFormat.QR_CODE) =>
            Show(new Result(text, System.Text.Encoding.UTF8.GetBytes(text), Array.Empty<ResultPoint>(), format));

        public static void Show(Result result)
        {
            if (Active?.Deliver(result) != true) _pending.Enqueue(result);
        }

        internal static void Open(MobileBarcodeScanner scanner)
        {
            Active = scanner;
            while (Active == scanner && _pending.Count > 0) scanner.Deliver(_pending.Dequeue());
        }
    }

    public class MobileBarcodeScanner
    {
        Action<Result> _handler;
        TaskCompletionSource<Result> _single;
        MobileBarcodeScanningOptions _options;

        public static void Initialize(Application app) { }

        public Task<Result> Scan()
        {
            var tcs = _single = new TaskCompletionSource<Result>();
            ScanContinuously(null, MobileBarcodeScanningOptions.Default, r =>
            {
                tcs.TrySetResult(r);
                Cancel();
            });
            return tcs.Task;
        }

        public void ScanContinuously(Context context, MobileBarcodeScanningOptions options, Action<Result> scanHandler)
        {
            _handler = scanHandler;
            _options = options;
            BarcodeCamera.Open(this);
        }

        internal bool Deliver(Result result)
        {
            if (_handler == null || !_options.Accepts(result.BarcodeFormat)) return false;
            _handler(result);
            return true;
        }

        /// <summary>A single scan still waiting ends with no result.</summary>
        public void Cancel()
        {
            if (BarcodeCamera.Active == this) BarcodeCamera.Active = null;
            _handler = null;
            _single?.TrySetResult(null);
        }
    }
}
