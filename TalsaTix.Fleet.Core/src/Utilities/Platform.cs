/*
 * Contracts for device services that each platform implements. Core code resolves them through the
 * MvvmCross IoC container: BadgeObserver uses the application configuration, UserSettings the
 * data-security provider, and ErrorHandler the user-interaction service.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Akavache;
using TalsaTix.Fleet.Common;

namespace TalsaTix.Fleet.Utilities.Platform.Application
{
    public interface IApplicationConfiguration
    {
        PlatformType GetPlatformType();
        DeviceType GetDeviceType();
        double GetDeviceScreenSize();
        /// <summary>
        /// BadgeObserver calls this when the shared notification count reaches zero.
        /// </summary>
        void ResetApplicationBadge();
        string GetShortVersion();
        /// <summary>
        /// A platform message handler, for use with HttpClient.
        /// </summary>
        HttpMessageHandler GetNativeHandler();
    }
}

namespace TalsaTix.Fleet.Utilities.Platform.DataSecurity
{
    public interface IDataSecurityProvider
    {
        /// <summary>
        /// Each operation has an overload with an explicit key and one without. UserSettings uses
        /// only the single-argument forms for the access token.
        /// </summary>
        string EncryptText(string textToEncrypt, string encryptionKey);
        string EncryptText(string textToEncrypt);
        string DecryptText(string encryptedText, string encryptionKey);
        string DecryptText(string encryptedText);
    }
}

namespace TalsaTix.Fleet.Utilities.Platform.Files
{
    public interface IFileHelper
    {
        IBlobCache FetchBlobCache();
    }
}

namespace TalsaTix.Fleet.Utilities.Platform.PictureChooser
{
    public interface IPictureChooser
    {
        Task<byte[]> ChoosePictureFromLibraryAsync(object sender);
        Task<byte[]> TakePictureAsync(object sender);
    }
}

namespace TalsaTix.Fleet.Utilities.Platform.Scanner
{
    public interface IBarcodeScanner
    {
        Task<string> ScanAsync();
        Task<string> ScanContinuouslyAsync(int barcodeLength);
        void CancelScan();
    }
}

namespace TalsaTix.Fleet.Utilities.Platform.System
{
    public interface ISystemActions
    {
        void TurnOnLocationSettings();
        void ForceLandscape();
        void ForcePortrait();
    }

    public interface ISystemConfiguration
    {
        bool LocationServicesEnabled { get; }
    }
}

namespace TalsaTix.Fleet.Utilities.Platform.UserInteraction
{
    /// <summary>
    /// Identifies which of the three buttons ConfirmThreeButtons reports.
    /// </summary>
    public enum ConfirmThreeButtonsResponse { Positive, Negative, Neutral }

    /// <summary>
    /// The result of InputAsync: whether the user confirmed, and the text entered.
    /// </summary>
    public class InputResponse
    {
        public bool Ok { get; set; }
        public string Text { get; set; }
    }

    public interface IDropDown
    {
        void ShowPopup(Dictionary<string, Action> list, object sender = null);
    }

    public interface IUserInteraction
    {
        void Confirm(string message, Action okClicked, string title, string okButton, string cancelButton);
        void Confirm(string message, Action<bool> answer, string title, string okButton, string cancelButton, Action okClicked = null, Action cancelClicked = null);
        /// <summary>
        /// ConfirmModals and RootModals pass the message before the title.
        /// </summary>
        Task<bool> ConfirmAsync(string message, string title, string okButton, string cancelButton, Action okClicked = null, Action cancelClicked = null);
        void ConfirmThreeButtons(string message, Action<ConfirmThreeButtonsResponse> answer, string title, string positive, string negative, string neutral);
        Task<ConfirmThreeButtonsResponse> ConfirmThreeButtonsAsync(string message, string title, string positive, string negative, string neutral);
        void Alert(string message, Action done, string title, string okButton);
        Task AlertAsync(string message, string title, string okButton);
        void Input(string message, Action<string> okClicked, string placeholder, string title, string okButton, string cancelButton, string initialText);
        void Input(string message, Action<bool, string> answer, string placeholder, string title, string okButton, string cancelButton, string initialText);
        Task<InputResponse> InputAsync(string message, string placeholder, string title, string okButton, string cancelButton, string initialText);
        /// <summary>
        /// ErrorHandler calls ToastErrorAlert with the default duration.
        /// </summary>
        void ToastAlert(string message, int duration = 4000);
        void ToastErrorAlert(string message, int duration = 4000);
        void OpenLink(string url);
        void Vibrate();
    }
}
