/*
 * Scans barcodes with ZXing's MobileBarcodeScanner over the top activity, either once or
 * continuously until a code of the required length is read. Continuous mode keeps the scanner and
 * a TaskCompletionSource in fields that HandleScanResult and CancelScan share. Whichever of them
 * completes the task first decides the result, and each new call replaces both fields. A failure
 * to start returns an empty string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Android.Content;

using TalsaTix.Fleet.Utilities.Platform.Scanner;

using MvvmCross;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android;

using ZXing;
using ZXing.Mobile;
using Result = ZXing.Result;

namespace TalsaTix.Fleet.Droid.Platform.Scanner
{
    using System = global::System;
    public class BarcodeScanner : BasePlatformService, IBarcodeScanner
    {
        public async Task<string> ScanAsync()
        {
            var activity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

            // Initialize the scanner first so it can track the current context
            MobileBarcodeScanner.Initialize(activity.Application);

            var scanner = new MobileBarcodeScanner();

            Result result;
            try
            {
                // Start scanning
                result = await scanner.Scan().ConfigureAwait(false);
            }
            catch (System.Exception e)
            {
                Log.Error("Unable to scanned :: {0}", e.Message);

                // Scanner errors map to an empty string, the same value a null result produces.
                return string.Empty;
            }

            return result?.Text ?? string.Empty;
        }

        private TaskCompletionSource<string> _tcs;
        private MobileBarcodeScanner _scanner;

        public async Task<string> ScanContinuouslyAsync(int barcodeLength)
        {
            var activity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

            // Initialize the scanner first so it can track the current context
            MobileBarcodeScanner.Initialize(activity.Application);

            // Create a new instance of our Scanner
            _scanner = new MobileBarcodeScanner();

            try
            {
                // Start scanning
                var options = MobileBarcodeScanningOptions.Default;
                // TryHarder spends more effort per frame, and the formats are limited to QR plus
                // every 1D symbology.
                options.TryHarder = true;
                options.AutoRotate = false;
                options.PossibleFormats = new List<BarcodeFormat>
                {
                    BarcodeFormat.QR_CODE,
                    BarcodeFormat.All_1D
                };

                // Created before ScanContinuously starts, so the result callback finds it already
                // set.
                _tcs = new TaskCompletionSource<string>();
                _scanner.ScanContinuously(activity, options, result => HandleScanResult(result, barcodeLength));
            }
            catch (System.Exception e)
            {
                Log.Error("Unable to scanned :: {0}", e.Message);

                return string.Empty;
            }

            // Waits until HandleScanResult or CancelScan sets the result, and stays pending until
            // one of them does.
            var barcode = await _tcs.Task;

            return barcode;
        }

        public void CancelScan()
        {
            // Stops the camera too; a result arriving at the same moment may complete the task
            // first.
            _scanner?.Cancel();
            // The IsCompleted check together with TrySetResult leaves an already delivered barcode
            // intact.
            if (_tcs != null && !_tcs.Task.IsCompleted)
            {
                _tcs.TrySetResult(string.Empty);
            }
        }

        private void HandleScanResult(Result result, int barcodeLength)
        {
            if (result != null && !string.IsNullOrEmpty(result.Text))
            {
                Log.Trace("BARCODE [{0}]", result.Text);

                // Reads of any other length are logged and ignored while scanning goes on. For
                // example, with barcodeLength 13 a 12-character read leaves the task pending.
                if (result.Text?.Length == barcodeLength)
                {
                    // Stop scanning
                    _scanner.Cancel();
                    _tcs.TrySetResult(result.Text);
                }
            }
            else
            {
                // Null or empty text counts as a cancel: scanning stops and the caller gets an
                // empty string.
                Log.Trace("BARCODE  Scan cancelled");
                _scanner.Cancel();
                _tcs.TrySetResult(string.Empty);
            }
        }
    }
}
