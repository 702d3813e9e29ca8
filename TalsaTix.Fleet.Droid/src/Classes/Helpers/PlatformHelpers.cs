using System;
using System.Collections.Generic;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.Views;
using MvvmCross.ViewModels;

namespace TalsaTix.Fleet.Droid.Classes.Helpers
{
    public static class GooglePlayServicesHelpers
    {
        /// <summary>
        /// Whether Google Play services are usable on this device, which push messaging needs.
        /// </summary>
        public static bool IsPlayServicesAvailable(Context context)
        {
            return GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(context) == ConnectionResult.Success;
        }
    }

    public static class AndroidImageUriHelper
    {
        /// <summary>
        /// A full URI (scheme://...) is parsed as it is; any other value is taken as the name of one of
        /// the app's drawables, e.g. "bg_stack" gives android.resource://package/drawable/bg_stack.
        /// </summary>
        public static Android.Net.Uri ParseAndroidUri(string image)
        {
            if (image?.Contains("://") == true)
            {
                return Android.Net.Uri.Parse(image);
            }
            return Android.Net.Uri.Parse($"android.resource://{Application.Context.PackageName}/drawable/{image}");
        }
    }

    /// <summary>
    /// A header button's click: runs its command when it can execute, then raises its interaction.
    /// </summary>
    public class MenuClickListener : Java.Lang.Object, View.IOnClickListener
    {
        private ICommand _command;
        private MvxInteraction _interaction;

        public MenuClickListener(ICommand command, MvxInteraction interaction)
        {
            _command = command;
            _interaction = interaction;
        }

        public void OnClick(View v)
        {
            if (_command?.CanExecute(null) == true)
            {
                _command.Execute(null);
            }
            _interaction?.Raise();
        }

        protected override void Dispose(bool disposing)
        {
            _command = null;
            _interaction = null;
            base.Dispose(disposing);
        }
    }

    public static class DisposableExtensions
    {
        public static void ClearAndDispose(this ICollection<IDisposable> items)
        {
            foreach (var item in items)
            {
                item?.Dispose();
            }
            items.Clear();
        }
    }
}
