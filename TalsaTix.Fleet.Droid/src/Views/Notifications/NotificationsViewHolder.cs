/*
 * Binds one notification row of a RecyclerView to a NotificationViewModel. The constructor finds
 * the row's child views at once and hands them to a DelayBind block, which builds the bindings
 * only after the row gets its view model. Plain text fields bind straight to view-model strings.
 * Visibility, the halo drawable, the image paths and the header text go through binding targets or
 * converters.
 */
using Android.Views;
using Android.Widget;
using TalsaTix.Fleet.Core.Helpers;
using TalsaTix.Fleet.Core.ViewModels.Maps;
using TalsaTix.Fleet.Core.ViewModels.Notifications;
using Google.Android.Material.Snackbar;
using TalsaTix.Fleet.Core.Constants;
using TalsaTix.Fleet.Droid.Converters;
using TalsaTix.Fleet.Core.Converters;
using TalsaTix.Fleet.Core.ViewModels.Content;
using TalsaTix.Fleet.Language;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Plugin.Visibility;
using FFImageLoading.Cross;
using Google.Android.Material.FloatingActionButton;

namespace TalsaTix.Fleet.Droid.Views.Notifications
{
    public class NotificationsViewHolder : MvxRecyclerViewHolder
    {
        public NotificationsViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
            // These lookups run once per holder, and the DelayBind closure captures the views.
            // FindViewById returns null if the row layout lacks an id.
            var verticalBar = itemView.FindViewById<View>(Resource.Id.verticalBar);
            var eventName = itemView.FindViewById<TextView>(Resource.Id.eventName);
            var eventTime = itemView.FindViewById<TextView>(Resource.Id.eventTime);
            var eventValue = itemView.FindViewById<TextView>(Resource.Id.eventValue);
            var address = itemView.FindViewById<TextView>(Resource.Id.address);
            var primaryName = itemView.FindViewById<TextView>(Resource.Id.primaryName);
            var secondaryName = itemView.FindViewById<TextView>(Resource.Id.secondaryName);
            var orgName = itemView.FindViewById<TextView>(Resource.Id.orgName);
            var tripEventsProgress = itemView.FindViewById<ProgressBar>(Resource.Id.tripEventsProgress);
            var haloDrawable = itemView.FindViewById<MvxCachedImageView>(Resource.Id.haloDrawable);
            var primaryimage = itemView.FindViewById<MvxCachedImageView>(Resource.Id.primaryimage);
            var headerText = itemView.FindViewById<TextView>(Resource.Id.headerText);

            // DelayBind waits until the holder first gets a non-null DataContext, so the binding
            // set attaches to the row's NotificationViewModel and not to an empty context.
            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<NotificationsViewHolder, NotificationViewModel>();
                // The unread marker bar shows only while NotRead is true.
                set.Bind(verticalBar)
                  .For(c => c.BindVisible())
                  .To(vm => vm.NotRead);

                set.Bind(eventName)
                  .To(vm => vm.EventName);

                set.Bind(eventTime)
                  .To(vm => vm.EventTimeDisplay);

                set.Bind(eventValue)
                .To(vm => vm.EventValue);

                // Runs after the text binding on the same view; the inverted converter hides the
                // value when HideEventValues is true.
                set.Bind(eventValue)
                 .For(c => c.BindVisible())
                 .To(vm => vm.HideEventValues)
                 .WithConversion<MvxInvertedVisibilityValueConverter>();

                set.Bind(address)
                  .To(vm => vm.Address)
                ;

                set.Bind(tripEventsProgress)
                     .For(c => c.BindVisible())
                     .To(vm => vm.IsFetchingEvent)
                  ;

                // HaloDrawable holds a drawable resource name, which this binding resolves by name
                // and not by id.
                set.Bind(haloDrawable)
                  .For(c => c.BindDrawableName())
                  .To(vm => vm.HaloDrawable);

                // The same AssetDefaultImageName feeds both the loading placeholder and the error
                // placeholder. A failed download therefore leaves the default image showing.
                set.Bind(primaryimage)
                 .For(c => c.LoadingPlaceholderImagePath)
                 .To(vm => vm.AssetDefaultImageName)
                 .WithConversion<AssetDefaultImageConverter>();

                set.Bind(primaryimage)
                 .For(c => c.ErrorPlaceholderImagePath)
                 .To(vm => vm.AssetDefaultImageName)
                 .WithConversion<AssetDefaultImageConverter>();

                // The real picture path comes from ImageUrl after AssetImageUrlConverter has run.
                set.Bind(primaryimage)
                    .For(c => c.ImagePath)
                    .To(vm => vm.ImageUrl)
                    .WithConversion<AssetImageUrlConverter>();

                set.Bind(primaryName)
                  .To(vm => vm.PrimaryName);

                set.Bind(secondaryName)
                  .To(vm => vm.SecondaryName);

                set.Bind(orgName)
                  .To(vm => vm.OrgName);

                // The header is derived from the ISO timestamp string through a new
                // HeaderStateFormatValueConverter, with no converter parameter.
                set.Bind(headerText)
                     .To(vm => vm.EventTimeIsoDTStr)
                     .WithConversion(new HeaderStateFormatValueConverter(), null);

                // None of the bindings above take effect until Apply runs.
                set.Apply();
            });
        }
    }
}
