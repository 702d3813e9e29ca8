/*
 * Maps a subscription state to the banner's background colour, reading colour resources through
 * the activity MvvmCross reports as top.
 */
using System;

using Android.Graphics;
using Android.Graphics.Drawables;

using TalsaTix.Fleet.Utilities;

using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.Platforms.Android;

using Xamarin.Essentials;

namespace TalsaTix.Fleet.Droid.Converters
{
    public class SubscriptionBannerBackgroundColorConverter : MvxValueConverter<TalsaTix.Mobile.Core.WebApi.Shared.Enums.CoreEnums.SubscriptionState, Color>
    {
        protected override Color Convert(TalsaTix.Mobile.Core.WebApi.Shared.Enums.CoreEnums.SubscriptionState value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The top activity is the context used to resolve the colour resources, so a
            // conversion needs one to be present.
            var currentActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            switch (value)
            {
                case TalsaTix.Mobile.Core.WebApi.Shared.Enums.CoreEnums.SubscriptionState.InTrial:
                    // InTrial and every state not listed below share the plain banner colour
                    // through the default branch. An expired trial gets the error colour and the
                    // warning period gets the warning colour.
                    return new Color(AndroidX.Core.Content.ContextCompat.GetColor(currentActivity, Resource.Color.banner));

                case TalsaTix.Mobile.Core.WebApi.Shared.Enums.CoreEnums.SubscriptionState.TrialExpired:
                    return new Color(AndroidX.Core.Content.ContextCompat.GetColor(currentActivity, Resource.Color.banner_error));

                case TalsaTix.Mobile.Core.WebApi.Shared.Enums.CoreEnums.SubscriptionState.WarningPeriod:
                    return new Color(AndroidX.Core.Content.ContextCompat.GetColor(currentActivity, Resource.Color.banner_warning));

                default:
                    return new Color(AndroidX.Core.Content.ContextCompat.GetColor(currentActivity, Resource.Color.banner));
            }
        }
    }
}
