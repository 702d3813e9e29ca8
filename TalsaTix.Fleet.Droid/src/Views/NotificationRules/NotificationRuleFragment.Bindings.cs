/*
 * Connects each control of the notification rule form to its view model: text, click commands,
 * error messages, visibility and checkbox images all flow through one MvvmCross binding set. Every
 * binding carries the same clear key, so running the method again first removes the previous
 * bindings instead of stacking duplicates on the same views. The shared IsLight flag has two
 * roles. At bind time it picks which validation bindings are created. While the form is open it
 * shows or hides the location event checkboxes, and it hides the driver selector. Nothing in the
 * set takes effect until Apply runs at the end.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using TalsaTix.Fleet.Common.Enums;
using TalsaTix.Fleet.Core.Converters;
using TalsaTix.Fleet.Core.ViewModels.NotificationRules;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using TalsaTix.Fleet.Droid.Adapters;
using TalsaTix.Fleet.Droid.Controls;
using TalsaTix.Fleet.Droid.Models;
using TalsaTix.Fleet.Droid.Views.Interfaces;
using TalsaTix.Mobile.Core.WebApi.Shared.Enums;
using static TalsaTix.Mobile.Core.WebApi.Shared.Enums.CoreEnums;

namespace TalsaTix.Fleet.Droid.Views.NotificationRules
{
    public partial class NotificationRuleFragment : BaseFragment<NotificationRuleViewModel>, IOnBackListener
    {
        /// <summary>
        /// Builds the complete set of form bindings in one pass. ViewModel must already be
        /// assigned, because the IsLight branch below reads it directly rather than through a
        /// binding.
        /// </summary>
        private void BindViewElements()
        {
            // Removes every binding registered under this class name. The key is the same string
            // passed to every WithClearBindingKey call below, so a repeated call replaces the old
            // bindings rather than adding a second copy of each.
            this.ClearBindings(nameof(NotificationRuleFragment));

            // The set is typed to this fragment and its view model so each target and source is
            // checked at compile time. The bindings are only collected here and become active at
            // Apply.
            var set = this.CreateBindingSet<NotificationRuleFragment, NotificationRuleViewModel>();

            // Notification name
            set.Bind(_ruleName)
               .For(v => v.Text)
               .To(vm => vm.NotificationName)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // Errors is indexed by a plain string, so the compiler does not check this key against
            // any property. Renaming NotificationName in the view model will not update
            // "NotificationName" here.
            set.Bind(_ruleName)
               .For(v => v.BindError())
               .To(vm => vm.Errors["NotificationName"])
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // Recipient
            set.Bind(_recipient)
               .For(v => v.Text)
               .To(vm => vm.RecipientName)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            //Asset selection
            set.Bind(_selectAssets)
               .For(v => v.BindClick())
               .To(vm => vm.SelectAssetsCommand)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The selector control takes the click and the error, while its inner ReadonlyTextView
            // shows the count text. The two bindings therefore target different views of the same
            // control.
            set.Bind(_selectAssets.ReadonlyTextView)
               .For(v => v.Text)
               .To(vm => vm.SelectedAssetsCountText)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The asset error key is "AssetIds", not a property name used by the other asset
            // bindings. It is shown on the outer selector, not on the inner text view.
            set.Bind(_selectAssets)
               .For(v => v.BindError())
               .To(vm => vm.Errors["AssetIds"])
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // Driver selection
            set.Bind(_selectDrivers)
               .For(v => v.BindClick())
               .To(vm => vm.SelectDriversCommand)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // Same split as for assets: the count goes to the inner text view and the command to
            // the outer control.
            set.Bind(_selectDrivers.ReadonlyTextView)
                .For(v => v.Text)
                .To(vm => vm.SelectedDriversCountText)
                .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The inverted converter hides the driver selector in light mode. For example, IsLight
            // = true is converted to false, so the selector is hidden; IsLight = false makes it
            // visible. No error binding is made for drivers.
            set.Bind(_selectDrivers)
               .For(v => v.BindVisible())
               .To(vm => vm.SharedContext.IsLight)
               .WithConversion<InvertedBooleanValueConverter>()
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            //Entry location selection
            set.Bind(_locationEntrySelection)
               .For(v => v.BindClick())
               .To(vm => vm.SelectEntryLocationsCommand)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The entry location selector shows its chosen locations through the inner text view,
            // using the display text rather than a count.
            set.Bind(_locationEntrySelection.ReadonlyTextView)
                .For(v => v.Text)
                .To(vm => vm.SelectedEntryLocationsDisplayText)
                .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The error key "LocationEntrySelected" shares its name with the flag that shows this
            // selector at 199. An error can therefore only be seen while the selector is visible.
            set.Bind(_locationEntrySelection)
               .For(v => v.BindError())
               .To(vm => vm.Errors["LocationEntrySelected"])
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            //Exit location selection
            set.Bind(_locationExitSelection)
               .For(v => v.BindClick())
               .To(vm => vm.SelectExitLocationsCommand)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The exit location display text goes to the inner view, parallel to the entry
            // selector above.
            set.Bind(_locationExitSelection.ReadonlyTextView)
                .For(v => v.Text)
                .To(vm => vm.SelectedExitLocationsDisplayText)
                .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The exit error uses the same key as the exit visibility flag at 231.
            set.Bind(_locationExitSelection)
               .For(v => v.BindError())
               .To(vm => vm.Errors["LocationExitSelected"])
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            //Events selection
            set.Bind(_eventsInput)
               .For(v => v.BindClick())
               .To(vm => vm.SelectEventsCommand)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // No error binding is made for events at this point. The "EventIds" error is bound
            // only in the non-light branch at 518.
            set.Bind(_eventsInput.ReadonlyTextView)
                .For(v => v.Text)
                .To(vm => vm.SelectedEventsCountText)
                .WithClearBindingKey(nameof(NotificationRuleFragment));

            // Start Location
            set.Bind(_locationStartSelection)
               .For(v => v.BindClick())
               .To(vm => vm.SelectStartLocationsCommand)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The start location display text goes to the inner view of the start selector.
            set.Bind(_locationStartSelection.ReadonlyTextView)
                .For(v => v.Text)
                .To(vm => vm.SelectedStartLocationsDisplayText)
                .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The start error key matches the LocationStartSelected flag that controls this
            // selector's visibility at 263.
            set.Bind(_locationStartSelection)
               .For(v => v.BindError())
               .To(vm => vm.Errors["LocationStartSelected"])
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            //Stop Location
            set.Bind(_locationStopSelections)
               .For(v => v.BindClick())
               .To(vm => vm.SelectStopLocationsCommand)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The stop selector field is plural (_locationStopSelections), while its flags and
            // error key use "Stopped"; the names are kept as they are.
            set.Bind(_locationStopSelections.ReadonlyTextView)
                .For(v => v.Text)
                .To(vm => vm.SelectedStopLocationsDisplayText)
                .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The key "LocationStoppedSelected" differs in wording from the StopLocation command
            // parameter at 284. Keys must match the view model's strings exactly.
            set.Bind(_locationStopSelections)
               .For(v => v.BindError())
               .To(vm => vm.Errors["LocationStoppedSelected"])
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            //Duration at location
            set.Bind(_durationAtLocationSelections)
               .For(v => v.BindClick())
               .To(vm => vm.SelectDurationAtLocationsCommand)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The duration selector follows the same inner-text pattern as the other location
            // selectors.
            set.Bind(_durationAtLocationSelections.ReadonlyTextView)
                .For(v => v.Text)
                .To(vm => vm.SelectedDurationAtLocationsDisplayText)
                .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The error is shown on the duration selector; a separate error for the minutes value
            // is bound to the time input next.
            set.Bind(_durationAtLocationSelections)
               .For(v => v.BindError())
               .To(vm => vm.Errors["DurationAtLocationSelected"])
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The error key matches the DurationAtLocationInMinutes property that the same input's
            // text is bound to at 342. Problems with the minutes value therefore appear on the
            // field being edited.
            set.Bind(_durationAtLocationTimeInput)
               .For(v => v.BindError())
               .To(vm => vm.Errors["DurationAtLocationInMinutes"])
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            //Locations entries
            set.Bind(_locationEntryCheckBox)
               .For(v => v.BindDrawableId())
               .To(vm => vm.LocationEntrySelected)
               .WithDictionaryConversion(new System.Collections.Generic.Dictionary<bool, int>()
               {
                   {true, Resource.Drawable.checkbox_on_background},
                   {false, Resource.Drawable.checkbox_off_background},
               })
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // One LocationsCheckBoxCommand serves all five location checkboxes and the
            // movement-between checkbox; only the ServerSideEventType parameter tells them apart.
            // The checkbox image comes solely from LocationEntrySelected through the true/false
            // dictionary above. A click changes the image only if the view model changes that
            // flag.
            set.Bind(_locationEntryCheckBox)
               .For(v=>v.BindClick())
               .To(vm => vm.LocationsCheckBoxCommand)
               .CommandParameter(ServerSideEventType.EnterLocation)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The spacer and the selector below appear and disappear together with the entry flag,
            // so the layout gap never shows without its selector.
            set.Bind(_locationEntrySelectionSpacer)
               .For(v => v.BindVisible())
               .To(vm => vm.LocationEntrySelected)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // With LocationEntrySelected false the selector is hidden, and so is any error bound
            // to it at 92.
            set.Bind(_locationEntrySelection)
               .For(v => v.BindVisible())
               .To(vm => vm.LocationEntrySelected)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // This sets the outer control's Text to LocationEntrySelectionText, separate from the
            // inner view's display text bound at 87.
            set.Bind(_locationEntrySelection)
               .For(v => v.Text)
               .To(vm => vm.LocationEntrySelectionText)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            //Locations exit
            set.Bind(_locationExitCheckbox)
               .For(v => v.BindDrawableId())
               .To(vm => vm.LocationExitSelected)
               .WithDictionaryConversion(new System.Collections.Generic.Dictionary<bool, int>()
               {
                   {true, Resource.Drawable.checkbox_on_background},
                   {false, Resource.Drawable.checkbox_off_background},
               })
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // ExitLocation is the parameter that separates this click from the other location
            // checkboxes sharing the command.
            set.Bind(_locationExitCheckbox)
               .For(v=>v.BindClick())
               .To(vm => vm.LocationsCheckBoxCommand)
               .CommandParameter(ServerSideEventType.ExitLocation)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The exit spacer follows the exit flag, matching the entry layout.
            set.Bind(_locationExitSelectionSpacer)
               .For(v => v.BindVisible())
               .To(vm => vm.LocationExitSelected)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The exit selector is shown only while LocationExitSelected is true.
            set.Bind(_locationExitSelection)
               .For(v => v.BindVisible())
               .To(vm => vm.LocationExitSelected)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The outer Text of the exit selector takes LocationExitSelectionText; its inner view
            // keeps the display text bound at 103.
            set.Bind(_locationExitSelection)
               .For(v => v.Text)
               .To(vm => vm.LocationExitSelectionText)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            //Locations start
            set.Bind(_locationStartCheckbox)
               .For(v => v.BindDrawableId())
               .To(vm => vm.LocationStartSelected)
               .WithDictionaryConversion(new System.Collections.Generic.Dictionary<bool, int>()
               {
                   {true, Resource.Drawable.checkbox_on_background},
                   {false, Resource.Drawable.checkbox_off_background},
               })
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // StartLocation is the parameter for the start checkbox on the shared location
            // command.
            set.Bind(_locationStartCheckbox)
               .For(v=>v.BindClick())
               .To(vm => vm.LocationsCheckBoxCommand)
               .CommandParameter(ServerSideEventType.StartLocation)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The start spacer is tied to the same flag as the start selector.
            set.Bind(_locationStartSelectionSpacer)
               .For(v => v.BindVisible())
               .To(vm => vm.LocationStartSelected)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The start selector is shown only while LocationStartSelected is true.
            set.Bind(_locationStartSelection)
               .For(v => v.BindVisible())
               .To(vm => vm.LocationStartSelected)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The outer Text of the start selector, separate from its inner display text bound at
            // 130.
            set.Bind(_locationStartSelection)
               .For(v => v.Text)
               .To(vm => vm.LocationStartSelectionText)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            //Locations stop
            set.Bind(_locationStopCheckbox)
               .For(v => v.BindDrawableId())
               .To(vm => vm.LocationStoppedSelected)
               .WithDictionaryConversion(new System.Collections.Generic.Dictionary<bool, int>()
               {
                   {true, Resource.Drawable.checkbox_on_background},
                   {false, Resource.Drawable.checkbox_off_background},
               })
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The StopLocation parameter is paired with the LocationStoppedSelected flag in the
            // image binding above.
            set.Bind(_locationStopCheckbox)
               .For(v=>v.BindClick())
               .To(vm => vm.LocationsCheckBoxCommand)
               .CommandParameter(ServerSideEventType.StopLocation)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The stop spacer follows LocationStoppedSelected.
            set.Bind(_locationStopSelectionSpacer)
               .For(v => v.BindVisible())
               .To(vm => vm.LocationStoppedSelected)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The stop selector is shown only while LocationStoppedSelected is true.
            set.Bind(_locationStopSelections)
               .For(v => v.BindVisible())
               .To(vm => vm.LocationStoppedSelected)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The outer Text of the stop selector comes from LocationStoppedSelectionText.
            set.Bind(_locationStopSelections)
               .For(v => v.Text)
               .To(vm => vm.LocationStoppedSelectionText)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            //Duration at locations
            set.Bind(_durationAtLocationCheckbox)
               .For(v => v.BindDrawableId())
               .To(vm => vm.DurationAtLocationSelected)
               .WithDictionaryConversion(new System.Collections.Generic.Dictionary<bool, int>()
               {
                   {true, Resource.Drawable.checkbox_on_background},
                   {false, Resource.Drawable.checkbox_off_background},
               })
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // DurationAtLocation is the parameter for the duration checkbox on the shared location
            // command.
            set.Bind(_durationAtLocationCheckbox)
               .For(v=>v.BindClick())
               .To(vm => vm.LocationsCheckBoxCommand)
               .CommandParameter(ServerSideEventType.DurationAtLocation)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The duration flag controls four views: this selector, its spacer, the entries group
            // at 337, and indirectly the minutes input inside that group.
            set.Bind(_durationAtLocationSelections)
               .For(v => v.BindVisible())
               .To(vm => vm.DurationAtLocationSelected)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The outer Text of the duration selector; its inner display text is bound at 162.
            set.Bind(_durationAtLocationSelections)
               .For(v => v.Text)
               .To(vm => vm.DurationAtLocationSelectionText)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The duration spacer is tied to the same flag as the selector.
            set.Bind(_durationAtLocationSelectionSpacer)
               .For(v => v.BindVisible())
               .To(vm => vm.DurationAtLocationSelected)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // Hiding the entries group with the flag keeps the minutes input out of view when
            // duration-at-location is off.
            set.Bind(_durationAtLocationEntries)
               .For(v => v.BindVisible())
               .To(vm => vm.DurationAtLocationSelected)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The minutes input text is bound to DurationAtLocationInMinutes. How the text becomes
            // a number is decided by that property's type in the view model.
            set.Bind(_durationAtLocationTimeInput)
               .For(c => c.Text)
               .To(vm => vm.DurationAtLocationInMinutes)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            //Movement between
            set.Bind(_movementBetweenCheckBox)
               .For(v => v.BindDrawableId())
               .To(vm => vm.MovementBetweenSelected)
               .WithDictionaryConversion(new System.Collections.Generic.Dictionary<bool, int>()
               {
                   {true, Resource.Drawable.checkbox_on_background},
                   {false, Resource.Drawable.checkbox_off_background},
               })
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // MovementBetween also goes through LocationsCheckBoxCommand, even though its related
            // inputs are the time range and weekdays rather than a location selector.
            set.Bind(_movementBetweenCheckBox)
               .For(v=>v.BindClick())
               .To(vm => vm.LocationsCheckBoxCommand)
               .CommandParameter(ServerSideEventType.MovementBetween)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            //From - To
            set.Bind(_fromTimeInput)
               .For(v => v.BindDate())
               .To(vm => vm.FromTime)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // FromTime and ToTime are set through BindDate on the two time inputs. No error
            // binding is made for either time here.
            set.Bind(_toTimeInput)
               .For(v => v.BindDate())
               .To(vm => vm.ToTime)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The spacer and the weekday group follow MovementBetweenSelected. The from and to
            // inputs have no visibility binding in this method.
            set.Bind(_movementBetweenSelectionSpacer)
               .For(v => v.BindVisible())
               .To(vm => vm.MovementBetweenSelected)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The whole weekday group is hidden while movement-between is off, even if some days
            // are still selected in the view model.
            set.Bind(_weekdayCheckBoxes)
                .For(v => v.BindVisible())
                .To(vm => vm.MovementBetweenSelected)
                .WithClearBindingKey(nameof(NotificationRuleFragment));

            // Weekdays
            set.Bind(_mondayCheckBox)
               .For(v => v.BindDrawableId())
               .To(vm => vm.MondaySelected)
               .WithDictionaryConversion(new System.Collections.Generic.Dictionary<bool, int>()
               {
                   {true, Resource.Drawable.checkbox_on_background},
                   {false, Resource.Drawable.checkbox_off_background},
               })
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // All seven weekday checkboxes share DaysOfTheWeekCheckBoxCommand and differ only in
            // the DaysOfTheWeek parameter. Each image follows its own day flag through the same
            // on/off dictionary used for the location checkboxes.
            set.Bind(_mondayCheckBox)
               .For(v=>v.BindClick())
               .To(vm => vm.DaysOfTheWeekCheckBoxCommand)
               .CommandParameter(DaysOfTheWeek.Monday)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            set.Bind(_tuesdayCheckBox)
               .For(v => v.BindDrawableId())
               .To(vm => vm.TuesdaySelected)
               .WithDictionaryConversion(new System.Collections.Generic.Dictionary<bool, int>()
               {
                   {true, Resource.Drawable.checkbox_on_background},
                   {false, Resource.Drawable.checkbox_off_background},
               })
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // Tuesday reaches the shared weekday command with its own enum value.
            set.Bind(_tuesdayCheckBox)
               .For(v=>v.BindClick())
               .To(vm => vm.DaysOfTheWeekCheckBoxCommand)
               .CommandParameter(DaysOfTheWeek.Tuesday)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            set.Bind(_wednesdayCheckBox)
               .For(v => v.BindDrawableId())
               .To(vm => vm.WednesdaySelected)
               .WithDictionaryConversion(new System.Collections.Generic.Dictionary<bool, int>()
               {
                   {true, Resource.Drawable.checkbox_on_background},
                   {false, Resource.Drawable.checkbox_off_background},
               })
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The Wednesday click is separated from the other days only by this parameter.
            set.Bind(_wednesdayCheckBox)
               .For(v=>v.BindClick())
               .To(vm => vm.DaysOfTheWeekCheckBoxCommand)
               .CommandParameter(DaysOfTheWeek.Wednesday)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            set.Bind(_thursdayCheckBox)
               .For(v => v.BindDrawableId())
               .To(vm => vm.ThursdaySelected)
               .WithDictionaryConversion(new System.Collections.Generic.Dictionary<bool, int>()
               {
                   {true, Resource.Drawable.checkbox_on_background},
                   {false, Resource.Drawable.checkbox_off_background},
               })
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The Thursday image follows ThursdaySelected; the click passes Thursday to the shared
            // command.
            set.Bind(_thursdayCheckBox)
               .For(v=>v.BindClick())
               .To(vm => vm.DaysOfTheWeekCheckBoxCommand)
               .CommandParameter(DaysOfTheWeek.Thursday)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            set.Bind(_fridayCheckBox)
               .For(v => v.BindDrawableId())
               .To(vm => vm.FridaySelected)
               .WithDictionaryConversion(new System.Collections.Generic.Dictionary<bool, int>()
               {
                   {true, Resource.Drawable.checkbox_on_background},
                   {false, Resource.Drawable.checkbox_off_background},
               })
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The Friday click passes Friday to the shared weekday command.
            set.Bind(_fridayCheckBox)
               .For(v=>v.BindClick())
               .To(vm => vm.DaysOfTheWeekCheckBoxCommand)
               .CommandParameter(DaysOfTheWeek.Friday)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            set.Bind(_saturdayCheckBox)
               .For(v => v.BindDrawableId())
               .To(vm => vm.SaturdaySelected)
               .WithDictionaryConversion(new System.Collections.Generic.Dictionary<bool, int>()
               {
                   {true, Resource.Drawable.checkbox_on_background},
                   {false, Resource.Drawable.checkbox_off_background},
               })
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The Saturday click passes Saturday to the shared weekday command.
            set.Bind(_saturdayCheckBox)
               .For(v=>v.BindClick())
               .To(vm => vm.DaysOfTheWeekCheckBoxCommand)
               .CommandParameter(DaysOfTheWeek.Saturday)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            set.Bind(_sundayCheckBox)
               .For(v => v.BindDrawableId())
               .To(vm => vm.SundaySelected)
               .WithDictionaryConversion(new System.Collections.Generic.Dictionary<bool, int>()
               {
                   {true, Resource.Drawable.checkbox_on_background},
                   {false, Resource.Drawable.checkbox_off_background},
               })
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // Sunday is the last of the seven weekday checkbox bindings.
            set.Bind(_sundayCheckBox)
               .For(v=>v.BindClick())
               .To(vm => vm.DaysOfTheWeekCheckBoxCommand)
               .CommandParameter(DaysOfTheWeek.Sunday)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // This condition is read once, when the bindings are built. If IsLight changes later,
            // the branch-specific bindings below stay as they were until BindViewElements runs
            // again; the clear key lets that rerun replace them.
            if (ViewModel.SharedContext.IsLight)
            {
                // In light mode, the event validation message is shown directly from
                // IsEventSelectionInvalid instead of through an Errors entry.
                set.Bind(_eventSelectionValidationMessage)
                    .For(v => v.BindVisible())
                    .To(vm => vm.IsEventSelectionInvalid)
                    .WithClearBindingKey(nameof(NotificationRuleFragment));

                // In light mode, the weekday message follows IsMovementBetweenSelectionInvalid.
                set.Bind(_weekdaySelectionValidationMessage)
                    .For(v => v.BindVisible())
                    .To(vm => vm.IsMovementBetweenSelectionInvalid)
                    .WithClearBindingKey(nameof(NotificationRuleFragment));

                // This branch runs only when IsLight is true, so the inverted value starts as
                // false and the assets-and-drivers message starts hidden.
                set.Bind(_assetsAndDriversSelectionValidationMessage)
                    .For(v => v.BindVisible())
                    .To(vm => vm.SharedContext.IsLight)
                    .WithConversion<InvertedBooleanValueConverter>()
                    .WithClearBindingKey(nameof(NotificationRuleFragment));
            }
            else
            {
                // Outside light mode, event errors appear on the events input through the
                // "EventIds" key instead of the separate message.
                set.Bind(_eventsInput)
                   .For(v => v.BindError())
                   .To(vm => vm.Errors["EventIds"])
                   .WithClearBindingKey(nameof(NotificationRuleFragment));

                // Here IsLight is false when bound, so without inversion the event message starts
                // hidden.
                set.Bind(_eventSelectionValidationMessage)
                    .For(v => v.BindVisible())
                    .To(vm => vm.SharedContext.IsLight)
                    .WithClearBindingKey(nameof(NotificationRuleFragment));

                // For the same reason the weekday message also starts hidden in this branch.
                set.Bind(_weekdaySelectionValidationMessage)
                    .For(v => v.BindVisible())
                    .To(vm => vm.SharedContext.IsLight)
                    .WithClearBindingKey(nameof(NotificationRuleFragment));

                // Outside light mode, this message appears when IsAssetsAndDriversSelectionValid
                // is false. For example, a false value is inverted to true and the message is
                // shown.
                set.Bind(_assetsAndDriversSelectionValidationMessage)
                    .For(v => v.BindVisible())
                    .To(vm => vm.IsAssetsAndDriversSelectionValid)
                    .WithConversion<InvertedBooleanValueConverter>()
                    .WithClearBindingKey(nameof(NotificationRuleFragment));
            }

            // Unlike the branch above, the bindings from here to 600 follow IsLight live. The
            // location event checkboxes, their labels and their title are visible only in light
            // mode, which is the reverse of the driver selector at 75.
            set.Bind(_locationEntryCheckBox)
               .For(v => v.BindVisible())
               .To(vm => vm.SharedContext.IsLight)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The entry label follows the same IsLight rule as its checkbox.
            set.Bind(_locationEntryText)
               .For(v => v.BindVisible())
               .To(vm => vm.SharedContext.IsLight)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The exit checkbox is visible only in light mode.
            set.Bind(_locationExitCheckbox)
               .For(v => v.BindVisible())
               .To(vm => vm.SharedContext.IsLight)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The exit label pairs with the exit checkbox.
            set.Bind(_locationExitText)
               .For(v => v.BindVisible())
               .To(vm => vm.SharedContext.IsLight)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The start checkbox is visible only in light mode.
            set.Bind(_locationStartCheckbox)
               .For(v => v.BindVisible())
               .To(vm => vm.SharedContext.IsLight)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The start label pairs with the start checkbox.
            set.Bind(_locationStartText)
               .For(v => v.BindVisible())
               .To(vm => vm.SharedContext.IsLight)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The stop checkbox is visible only in light mode.
            set.Bind(_locationStopCheckbox)
               .For(v => v.BindVisible())
               .To(vm => vm.SharedContext.IsLight)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The stop label pairs with the stop checkbox.
            set.Bind(_locationStopText)
               .For(v => v.BindVisible())
               .To(vm => vm.SharedContext.IsLight)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The duration checkbox is visible only in light mode. The selector, spacer and
            // entries for duration still follow DurationAtLocationSelected.
            set.Bind(_durationAtLocationCheckbox)
               .For(v => v.BindVisible())
               .To(vm => vm.SharedContext.IsLight)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The duration label pairs with the duration checkbox.
            set.Bind(_durationAtLocationText)
               .For(v => v.BindVisible())
               .To(vm => vm.SharedContext.IsLight)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The movement-between checkbox is visible only in light mode. The weekday group keeps
            // its own MovementBetweenSelected binding.
            set.Bind(_movementBetweenCheckBox)
               .For(v => v.BindVisible())
               .To(vm => vm.SharedContext.IsLight)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The movement-between label pairs with its checkbox.
            set.Bind(_movementBetweenText)
               .For(v => v.BindVisible())
               .To(vm => vm.SharedContext.IsLight)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The section title for the location events follows the same IsLight rule as the
            // checkboxes under it.
            set.Bind(_locationEventsTitle)
               .For(v => v.BindVisible())
               .To(vm => vm.SharedContext.IsLight)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // The target is the fragment itself, so its own MovementBetweenSelected property
            // receives the view model value, alongside the spacer and weekday group bound to the
            // same flag. This binding is also removed by the clear key.
            set.Bind(this)
               .For(v => v.MovementBetweenSelected)
               .To(vm => vm.MovementBetweenSelected)
               .WithClearBindingKey(nameof(NotificationRuleFragment));

            // Activates every binding collected above. Any binding added to the set after this
            // call would not be part of this Apply.
            set.Apply();
        }
    }
}
