/*
 * Backs the screen for editing one notification rule, shown in the navigation container's content
 * frame with an inclusive back-stack pop. OnCreateView lets BaseFragment inflate the layout and
 * keeps the root in _view, then FindViewElements fills every control field and applies its fixed
 * labels and input settings. OnResume then calls BindViewElements, so each resume works on
 * controls that were already looked up. The two property setters touch _view, the activity and the
 * Sunday checkbox, so they only work after OnCreateView has run and while the fragment is
 * attached.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using DT.Xamarin.Android.MaterialTimePicker;
using System;
using TalsaTix.Fleet.Core.ViewModels.NotificationRules;
using TalsaTix.Fleet.Common.Enums;
using TalsaTix.Fleet.Droid.Aspects;
using TalsaTix.Fleet.Droid.Controls;
using TalsaTix.Fleet.Droid.Views.Interfaces;
using TalsaTix.Fleet.Language;
using TalsaTix.Fleet.Utilities;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using FFImageLoading;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using Plugin.CurrentActivity;
using Xamarin.Essentials;

namespace TalsaTix.Fleet.Droid.Views.NotificationRules
{
    [MvxFragmentPresentation(typeof(NavigationContainerViewModel), Resource.Id.content_frame, 
        true, popBackStackImmediateFlag: MvxPopBackStack.Inclusive)]
    public partial class NotificationRuleFragment : BaseFragment<NotificationRuleViewModel>, IOnBackListener
    {
        /// <summary>
        /// Root view from BaseFragment.OnCreateView; every FindViewById lookup and both property
        /// setters go through it, so it stays null until OnCreateView has run.
        /// </summary>
        private View _view;
        private TalsaTixInputField _ruleName;
        private TalsaTixInputField _recipient;
        private TalsaTixInputField _selectAssets;
        private TalsaTixInputField _selectDrivers;
        /// <summary>
        /// Fixed tag strings for the from and to date picker dialogs.
        /// </summary>
        private const string FromDateDialogTag = "FromDatepickerdialog";
        private const string ToDateDialogTag = "ToDatepickerdialog";
        /// <summary>
        /// Backing value for SelectedRuleItem; the setter also hides the keyboard.
        /// </summary>
        private NotificationRuleViewModel.Rule _selectedRuleItem;

        /// <summary>
        /// Each location event row below is a group of fields: a checkbox image, a label, a
        /// read-only selector field and a spacer text view.
        /// </summary>
        private TextView _eventsTitle;
        private TextView _locationEventsTitle;
        private TalsaTixInputField _eventsInput;
        private TextView _locationEntryText;
        private ImageView _locationEntryCheckBox;
        private TalsaTixInputField _locationEntrySelection;
        private TextView _locationEntrySelectionSpacer;
        private TextView _locationExitText;
        private ImageView _locationExitCheckbox;
        private TalsaTixInputField _locationExitSelection;
        private TextView _locationExitSelectionSpacer;
        private TextView _locationStartText;
        private ImageView _locationStartCheckbox;
        private TalsaTixInputField _locationStartSelection;
        private TextView _locationStartSelectionSpacer;
        private TextView _locationStopText;
        private ImageView _locationStopCheckbox;
        private TalsaTixInputField _locationStopSelections;
        private TextView _locationStopSelectionSpacer;
        private TextView _durationAtLocationText;
        private ImageView _durationAtLocationCheckbox;
        private TalsaTixInputField _durationAtLocationSelections;
        private LinearLayout _durationAtLocationEntries;
        private TalsaTixInputField _durationAtLocationTimeInput;
        private TextView _durationAtLocationSelectionSpacer;
        private TextView _movementBetweenText;
        private ImageView _movementBetweenCheckBox;
        private TextView _movementBetweenSelectionSpacer;
        /// <summary>
        /// Backing value for MovementBetweenSelected; the setter also moves focus.
        /// </summary>
        private bool _movementBetweenSelected;
        private LinearLayout _weekdayCheckBoxes;
        private TalsaTixInputField _fromTimeInput;
        private TalsaTixInputField _toTimeInput;
        private TextView _andText;
        private TextView _onText;
        private ImageView _mondayCheckBox;
        private TextView _mondayText;
        private ImageView _tuesdayCheckBox;
        private TextView _tuesdayText;
        private ImageView _wednesdayCheckBox;
        private TextView _wednesdayText;
        private ImageView _thursdayCheckBox;
        private TextView _thursdayText;
        private ImageView _fridayCheckBox;
        private TextView _fridayText;
        private ImageView _saturdayCheckBox;
        private TextView _saturdayText;
        private ImageView _sundayCheckBox;
        private TextView _sundayText;
        /// <summary>
        /// The three validation messages only get their localized text in FindViewElements; nothing
        /// in this class shows or hides them.
        /// </summary>
        private TextView _eventSelectionValidationMessage;
        private TextView _weekdaySelectionValidationMessage;
        private TextView _assetsAndDriversSelectionValidationMessage;

        /// <summary>
        /// BaseFragment inflates this layout, and the id lookups in FindViewElements expect it to
        /// hold every control they name.
        /// </summary>
        protected override int FragmentLayoutId => Resource.Layout.fragment_notification_rule;

        /// <summary>
        /// Setting this also closes the soft keyboard, so a picked rule leaves no text field still
        /// showing it.
        /// </summary>
        public NotificationRuleViewModel.Rule SelectedRuleItem
        {
            get => _selectedRuleItem;
            set
            {
                _selectedRuleItem = value;
                // Activity is null once the fragment is detached, so this setter throws if it runs
                // outside the attached lifetime.
                var imm = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
                // The window token comes from the root view, so _view must already be set by
                // OnCreateView.
                imm.HideSoftInputFromWindow(_view.WindowToken, HideSoftInputFlags.None);
            }
        }

        /// <summary>
        /// Setting this also shifts focus, first onto the Sunday checkbox and then downward from
        /// the root view.
        /// </summary>
        public bool MovementBetweenSelected
        {
            get => _movementBetweenSelected;
            set
            {
                _movementBetweenSelected = value;
                // The Sunday checkbox is only found in FindViewElements, so this setter throws a
                // NullReferenceException if it runs before OnCreateView.
                _sundayCheckBox.RequestFocus();
                // With a null rect, the root view searches its descendants for the next focusable
                // view in the downward direction.
                _view.RequestFocus(FocusSearchDirection.Down, null);
            }
        }

        /// <summary>
        /// The base call inflates FragmentLayoutId; FindViewElements has to finish before the view
        /// is returned, so every field is set before OnResume binds them.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _view = base.OnCreateView(inflater, container, savedInstanceState);
            FindViewElements();
            return _view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Runs on every resume, not only the first, and always after OnCreateView has filled
            // the control fields.
            BindViewElements();

        }

        /// <summary>
        /// Android's FindViewById returns null for an id that is not in the layout, so a missing id
        /// fails with a NullReferenceException on the first property set after that lookup, not at
        /// the lookup itself.
        /// </summary>
        private void FindViewElements()
        {
            _ruleName = _view.FindViewById<TalsaTixInputField>(Resource.Id.ruleName);
            // The name field is marked required; its placeholder comes from the view model, so
            // ViewModel must already be set when the view is created.
            _ruleName.FieldIsRequired = true;
            _ruleName.TitleText = LanguageResolver.NotificationName;
            _ruleName.Placeholder = ViewModel.NamePlaceholder;

            _recipient = _view.FindViewById<TalsaTixInputField>(Resource.Id.recipient);
            // The recipient field is drawn at 30% opacity and disabled, so it only displays a
            // value and cannot be edited.
            _recipient.Alpha = 0.3f;
            _recipient.TitleText = LanguageResolver.Recipient;
            _recipient.Enabled = false;

            _selectAssets = _view.FindViewById <TalsaTixInputField>(Resource.Id.selectAssets);
            // The assets field is marked required only when SharedContext.IsLight is true;
            // otherwise it is optional.
            _selectAssets.FieldIsRequired = ViewModel.SharedContext.IsLight;
            // Read-only with a right-arrow action icon, so the field works as a row that opens a
            // selection rather than taking typed text.
            _selectAssets.ReadOnly = true;
            _selectAssets.SetActionIconSource(Resource.Mipmap.custom_input_field_arrow_right);
            _selectAssets.TitleText = ViewModel.SelectAssetsText;
            _selectAssets.Placeholder = ViewModel.SelectAssetsOrVehiclesPlaceHolder;

            _selectDrivers = _view.FindViewById<TalsaTixInputField>(Resource.Id.selectDrivers);
            // The drivers field is never marked required, unlike the assets field whose
            // requirement depends on IsLight.
            _selectDrivers.FieldIsRequired = false;
            _selectDrivers.ReadOnly = true;
            _selectDrivers.SetActionIconSource(Resource.Mipmap.custom_input_field_arrow_right);
            _selectDrivers.TitleText = LanguageResolver.SelectionDrivers;

            // Section titles get their text from LanguageResolver here rather than from the
            // layout.
            _eventsTitle = _view.FindViewById<TextView>(Resource.Id.notificationEventsTitle);
            _eventsTitle.Text = LanguageResolver.Events;

            _locationEventsTitle = _view.FindViewById<TextView>(Resource.Id.notificationLocationEventsTitle);
            _locationEventsTitle.Text = LanguageResolver.LocationEvents;

            _eventsInput = _view.FindViewById<TalsaTixInputField>(Resource.Id.notificationRuleEventsSelection);
            _eventsInput.ReadOnly = true;
            _eventsInput.SetActionIconSource(Resource.Mipmap.custom_input_field_arrow_right);
            // The events selector hides its own title bar, because the events title above it
            // already labels it.
            _eventsInput.HideTitleBar();

            // Each location event group follows the same order: checkbox image, localized label,
            // then a read-only selector with no title bar and a right-arrow icon, then its spacer.
            _locationEntryCheckBox = _view.FindViewById<ImageView>(Resource.Id.notificationLocationEntryCheckBox);
            _locationEntryText = _view.FindViewById<TextView>(Resource.Id.notificationLocationEntryText);
            _locationEntryText.Text = LanguageResolver.LocationEntry;
            _locationEntrySelection = _view.FindViewById<TalsaTixInputField>(Resource.Id.notificationLocationEntrySelection);
            _locationEntrySelection.ReadOnly = true;
            _locationEntrySelection.HideTitleBar();
            _locationEntrySelection.SetActionIconSource(Resource.Mipmap.custom_input_field_arrow_right);
            _locationEntrySelectionSpacer = _view.FindViewById<TextView>(Resource.Id.notificationLocationEntrySelectionSpacer);

            _locationExitCheckbox = _view.FindViewById<ImageView>(Resource.Id.notificationLocationExitCheckBox);
            _locationExitText = _view.FindViewById<TextView>(Resource.Id.notificationLocationExitText);
            _locationExitText.Text = LanguageResolver.LocationExit;
            _locationExitSelection = _view.FindViewById<TalsaTixInputField>(Resource.Id.notificationLocationExitSelection);
            _locationExitSelection.ReadOnly = true;
            _locationExitSelection.HideTitleBar();
            _locationExitSelection.SetActionIconSource(Resource.Mipmap.custom_input_field_arrow_right);
            _locationExitSelectionSpacer = _view.FindViewById<TextView>(Resource.Id.notificationLocationExitSelectionSpacer);

            _locationStartCheckbox = _view.FindViewById<ImageView>(Resource.Id.notificationLocationStartCheckBox);
            _locationStartText = _view.FindViewById<TextView>(Resource.Id.notificationLocationStartText);
            _locationStartText.Text = LanguageResolver.LocationStart;
            _locationStartSelection = _view.FindViewById<TalsaTixInputField>(Resource.Id.notificationLocationStartSelection);
            _locationStartSelection.ReadOnly = true;
            _locationStartSelection.HideTitleBar();
            _locationStartSelection.SetActionIconSource(Resource.Mipmap.custom_input_field_arrow_right);
            _locationStartSelectionSpacer = _view.FindViewById<TextView>(Resource.Id.notificationLocationStartSelectionSpacer);

            _locationStopCheckbox = _view.FindViewById<ImageView>(Resource.Id.notificationLocationStopCheckBox);
            _locationStopText = _view.FindViewById<TextView>(Resource.Id.notificationLocationStopText);
            _locationStopText.Text = LanguageResolver.LocationStopped;
            _locationStopSelections = _view.FindViewById<TalsaTixInputField>(Resource.Id.notificationLocationStopSelections);
            _locationStopSelections.ReadOnly = true;
            _locationStopSelections.HideTitleBar();
            _locationStopSelections.SetActionIconSource(Resource.Mipmap.custom_input_field_arrow_right);
            _locationStopSelectionSpacer = _view.FindViewById<TextView>(Resource.Id.notificationLocationStopSelectionSpacer);

            // Container for the duration-at-location entry controls.
            _durationAtLocationEntries =
                _view.FindViewById<LinearLayout>(Resource.Id.notificationRuleDurationAtLocationEntries);

            _durationAtLocationCheckbox = _view.FindViewById<ImageView>(Resource.Id.notificationRuleDurationAtCheckBox);
            _durationAtLocationText = _view.FindViewById<TextView>(Resource.Id.notificationRuleDurationAtText);
            _durationAtLocationText.Text = LanguageResolver.DurationAtLocation;
            _durationAtLocationSelectionSpacer =
                _view.FindViewById<TextView>(Resource.Id.notificationRuleDurationAtSelectionSpacer);
            _durationAtLocationSelections = _view.FindViewById<TalsaTixInputField>(Resource.Id.notificationRuleDurationAtSelections);
            _durationAtLocationSelections.ReadOnly = true;
            _durationAtLocationSelections.HideTitleBar();
            _durationAtLocationSelections.SetActionIconSource(Resource.Mipmap.custom_input_field_arrow_right);
            _durationAtLocationTimeInput = _view.FindViewById<TalsaTixInputField>(Resource.Id.notificationRuleDurationAtTimeInput);
            // Numeric input limited to four characters, so the largest duration that can be typed
            // is 9999 minutes.
            _durationAtLocationTimeInput.Type = TalsaTixInputField.InputType.Numeric;
            _durationAtLocationTimeInput.TitleText = LanguageResolver.DurationInMinutes;
            _durationAtLocationTimeInput.MaxLength = 4;

            // Movement between has a checkbox, label and spacer but no selector field of its own.
            _movementBetweenCheckBox = _view.FindViewById<ImageView>(Resource.Id.notificationMovementBetweenCheckBox);
            _movementBetweenText = _view.FindViewById<TextView>(Resource.Id.notificationMovementBetweenText);
            _movementBetweenText.Text = LanguageResolver.MovementBetween;
            _movementBetweenSelectionSpacer =
                _view.FindViewById<TextView>(Resource.Id.notificationMovementBetweenSelectionSpacer);

            // Container that holds the weekday checkbox rows.
            _weekdayCheckBoxes = _view.FindViewById<LinearLayout>(Resource.Id.weekdaySelection);

            _fromTimeInput = _view.FindViewById<TalsaTixInputField>(Resource.Id.fromTimeInput);
            // Both time fields take a time of day only, hide their title bars and show a clock
            // icon; the from/to pair plus the localized "and" and "on" words make up the
            // time-window sentence.
            _fromTimeInput.Type = TalsaTixInputField.InputType.TimeOnly;
            _fromTimeInput.HideTitleBar();
            _fromTimeInput.SetActionIconSource(Resource.Mipmap.btn_ic_time);
            _toTimeInput = _view.FindViewById<TalsaTixInputField>(Resource.Id.toTimeInput);
            _toTimeInput.Type = TalsaTixInputField.InputType.TimeOnly;
            _toTimeInput.HideTitleBar();
            _toTimeInput.SetActionIconSource(Resource.Mipmap.btn_ic_time);
            _andText = _view.FindViewById<TextView>(Resource.Id.andText);
            _andText.Text = LanguageResolver.And;
            _onText = _view.FindViewById<TextView>(Resource.Id.onText);
            _onText.Text = LanguageResolver.On;

            // Each weekday pairs an ImageView used as a checkbox with a TextView that holds its
            // localized day name.
            _mondayCheckBox = _view.FindViewById<ImageView>(Resource.Id.mondayCheckBox);
            _mondayText = _view.FindViewById<TextView>(Resource.Id.mondayText);
            _mondayText.Text = LanguageResolver.Monday;

            _tuesdayCheckBox = _view.FindViewById<ImageView>(Resource.Id.tuesdayCheckBox);
            _tuesdayText = _view.FindViewById<TextView>(Resource.Id.tuesdayText);
            _tuesdayText.Text = LanguageResolver.Tuesday;

            _wednesdayCheckBox = _view.FindViewById<ImageView>(Resource.Id.wednesdayCheckBox);
            _wednesdayText = _view.FindViewById<TextView>(Resource.Id.wednesdayText);
            _wednesdayText.Text = LanguageResolver.Wednesday;

            _thursdayCheckBox = _view.FindViewById<ImageView>(Resource.Id.thursdayCheckBox);
            _thursdayText = _view.FindViewById<TextView>(Resource.Id.thursdayText);
            _thursdayText.Text = LanguageResolver.Thursday;

            _fridayCheckBox = _view.FindViewById<ImageView>(Resource.Id.fridayCheckBox);
            _fridayText = _view.FindViewById<TextView>(Resource.Id.fridayText);
            _fridayText.Text = LanguageResolver.Friday;

            _saturdayCheckBox = _view.FindViewById<ImageView>(Resource.Id.saturdayCheckBox);
            _saturdayText = _view.FindViewById<TextView>(Resource.Id.saturdayText);
            _saturdayText.Text = LanguageResolver.Saturday;

            _sundayCheckBox = _view.FindViewById<ImageView>(Resource.Id.sundayCheckBox);
            _sundayText = _view.FindViewById<TextView>(Resource.Id.sundayText);
            _sundayText.Text = LanguageResolver.Sunday;

            // The text for each validation message is set once here; the message stays in the
            // layout whatever its visibility.
            _eventSelectionValidationMessage = _view.FindViewById<TextView>(Resource.Id.eventSelectionValidationMessage);
            _eventSelectionValidationMessage.Text = LanguageResolver.EventSelectionRequired;

            _weekdaySelectionValidationMessage =
                _view.FindViewById<TextView>(Resource.Id.weekdaySelectionValidationMessage);
            _weekdaySelectionValidationMessage.Text = LanguageResolver.WeekdaySelectionRequired;

            _assetsAndDriversSelectionValidationMessage =
                _view.FindViewById<TextView>(Resource.Id.assetsAndDriversSelectionValidationMessage);
            _assetsAndDriversSelectionValidationMessage.Text = LanguageResolver.AssetsOrDriversRequired;

        }
    }
}
