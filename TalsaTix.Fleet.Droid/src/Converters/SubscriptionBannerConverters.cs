using System;
using System.Globalization;
using Android.Graphics;
using MvvmCross.Converters;
using static TalsaTix.Mobile.Core.WebApi.Shared.Enums.CoreEnums;

namespace TalsaTix.Fleet.Droid.Converters
{
    /// <summary>
    /// Banner text colour for a subscription state: dark on the warning background, white on the
    /// trial and expired ones.
    /// </summary>
    public class SubscriptionBannerTextColorConverter : MvxValueConverter<SubscriptionState, Color>
    {
        protected override Color Convert(SubscriptionState value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == SubscriptionState.WarningPeriod ? Color.Black : Color.White;
        }
    }

    /// <summary>
    /// Shows the subscription banner when it has a top text and the account is a light one (the
    /// parameter is SharedContext.IsLight); full accounts have no subscription to manage.
    /// </summary>
    public class SubscriptionBannerVisibilityConverter : MvxValueConverter<string, bool>
    {
        protected override bool Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrWhiteSpace(value) && parameter is true;
        }
    }
}
