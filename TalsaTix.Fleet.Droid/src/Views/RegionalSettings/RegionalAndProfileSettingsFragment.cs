/*
 * Builds the screen of an Android MvvmCross fragment that has two tabs, regional settings and
 * personal details. OnCreateView takes the root view from the base class and looks up every child
 * view. It then sets up the settings rows as read-only pickers with a chevron icon and a localized
 * title. Last, it binds their text and taps to the view model and applies the bindings. The view
 * model's IsPersonalDetailsSelected flag flows back into this fragment's property of the same
 * name. That setter swaps which tab is highlighted and which content panel shows, and it depends
 * on the views OnCreateView looked up.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using TalsaTix.Fleet.Droid.Views.Interfaces;
using TalsaTix.Fleet.Language;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using TalsaTix.Fleet.Droid.Controls;
using TalsaTix.Fleet.Core.ViewModels.RegionalSettings;
using Xam.Animations;
using Android.Graphics;
using TalsaTix.Fleet.Core.ViewModels.Navigation;

namespace TalsaTix.Fleet.Droid.Views.RegionalSettings
{
    /// <summary>
    /// Presented inside the navigation container's content_frame; the third argument adds the
    /// fragment to the back stack.
    /// </summary>
    [MvxFragmentPresentation(typeof(NavigationContainerViewModel), Resource.Id.content_frame, true)]
    public class RegionalAndProfileSettingsFragment : BaseFragment<RegionalAndProfileSettingsViewModel>, IOnBackListener
    {
        /// <summary>
        /// Each of these rows is set up the same way in OnCreateView: it is read-only, shows a
        /// chevron and gets a localized title. Its tap runs a view model command and its shown
        /// value comes from a binding.
        /// </summary>
        TalsaTixInputField _countryContainer;
        TalsaTixInputField _languageContainer;
        TalsaTixInputField _measurementUnitsContainer;
        TalsaTixInputField _consumptionUnitsContainer;
        TalsaTixInputField _displayFormatContainer;
        TalsaTixInputField _mapRefreshRateContainer;
        TalsaTixInputField _serverContainer;
        /// <summary>
        /// Root view returned by the base class; every FindViewById lookup below searches inside
        /// it.
        /// </summary>
        View _view;
        Button _regionalSettingsTab;
        Button _personalDetailsTab;
        LinearLayout _regionalSettingsContentView;
        LinearLayout _personalDetailsContentView;

        TextView _dateFormatLabel;
        TextView _dateFormatValue;

        TextView _timeFormatLabel;
        TextView _timeFormatValue;

        TextView _numberFormatLabel;
        TextView _numberFormatValue;

        TextView _displayTimezoneTitle;

        ImageView _displayTimezoneCheckbox;

        /// <summary>
        /// Kept in a field for the fragment's lifetime after OnCreateView creates and applies it.
        /// </summary>
        MvxFluentBindingDescriptionSet<RegionalAndProfileSettingsFragment, RegionalAndProfileSettingsViewModel> _bindingSet;

        bool _isPersonalDetailsSelected;

        /// <summary>
        /// Layout resource this fragment supplies to its base class.
        /// </summary>
        protected override int FragmentLayoutId => Resource.Layout.fragment_regional_and_profile_settings;

        /// <summary>
        /// Target of a binding from the view model's flag of the same name. The setter touches the
        /// tab buttons and content panels, so it must not run before OnCreateView has assigned
        /// them. Applying the binding set last is what ensures this.
        /// </summary>
        public bool IsPersonalDetailsSelected
        {
            get
            {
                return _isPersonalDetailsSelected;
            }
            set
            {
                _isPersonalDetailsSelected = value;
                // True highlights the personal details tab with the CustomButton drawable, turns
                // the other tab white and shows only the personal details panel.
                if (_isPersonalDetailsSelected)
                {
                    _personalDetailsTab.SetBackgroundResource(Resource.Drawable.CustomButton);
                    _regionalSettingsTab.SetBackgroundColor(Android.Graphics.Color.White);
                    // The fades are started without being awaited. The visibility switch just
                    // below takes effect at once, not after the half-second animation.
                    _regionalSettingsContentView.AnimateAsync(Animations.FadeOut(TimeSpan.FromSeconds(0.5)));
                    _personalDetailsContentView.AnimateAsync(Animations.FadeIn(TimeSpan.FromSeconds(0.5)));
                    _personalDetailsContentView.Visibility = ViewStates.Visible;
                    _regionalSettingsContentView.Visibility = ViewStates.Gone;
                }
                else 
                {
                    // Mirror branch for false: the regional settings tab is highlighted and only
                    // its panel is visible.
                    _regionalSettingsTab.SetBackgroundResource(Resource.Drawable.CustomButton);
                    _personalDetailsTab.SetBackgroundColor(Android.Graphics.Color.White);
                    _personalDetailsContentView.AnimateAsync(Animations.FadeOut(TimeSpan.FromSeconds(0.5)));
                    _regionalSettingsContentView.AnimateAsync(Animations.FadeIn(TimeSpan.FromSeconds(0.5)));
                    _regionalSettingsContentView.Visibility = ViewStates.Visible;
                    _personalDetailsContentView.Visibility = ViewStates.Gone;
                }
            }
        }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base call must come first, because all the lookups below need the view it
            // returns.
            _view = base.OnCreateView(inflater, container, savedInstanceState);

            _personalDetailsTab = _view.FindViewById<Button>(Resource.Id.personal_details_tab);
            _regionalSettingsTab = _view.FindViewById<Button>(Resource.Id.regional_settings_tab);
            _regionalSettingsContentView = _view.FindViewById<LinearLayout>(Resource.Id.regional_settings_content);
            _personalDetailsContentView = _view.FindViewById<LinearLayout>(Resource.Id.personal_details_content);

            _dateFormatLabel = _view.FindViewById<TextView>(Resource.Id.date_format_label);
            _dateFormatValue = _view.FindViewById<TextView>(Resource.Id.date_format_value);

            _timeFormatLabel = _view.FindViewById<TextView>(Resource.Id.time_format_label);
            _timeFormatValue = _view.FindViewById<TextView>(Resource.Id.time_format_value);

            _numberFormatLabel = _view.FindViewById<TextView>(Resource.Id.number_format_label);
            _numberFormatValue = _view.FindViewById<TextView>(Resource.Id.number_format_value);

            _displayTimezoneCheckbox = _view.FindViewById<ImageView>(Resource.Id.displayTimezoneCheckbox);
            _displayTimezoneTitle = _view.FindViewById<TextView>(Resource.Id.displayTimezoneTitle);
            // The timezone checkbox and its title are hidden here but are still bound below. The
            // view model values still reach them while the user does not see them.
            _displayTimezoneCheckbox.Visibility = ViewStates.Gone;

            _displayTimezoneTitle.Visibility = ViewStates.Gone;

            _countryContainer = _view.FindViewById<TalsaTixInputField>(Resource.Id.countryContainer);
            // Read-only rows do not take typed input; their value is the text bound into
            // ReadonlyTextView, and the chevron marks the row as a link to a chooser.
            _countryContainer.ReadOnly = true;
            _countryContainer.SetActionIconSource(Resource.Drawable.chevron_right);
            _countryContainer.TitleText = LanguageResolver.Country;
            // The country row is configured and bound like the others but starts hidden.
            _countryContainer.Visibility = ViewStates.Gone;

            _languageContainer = _view.FindViewById<TalsaTixInputField>(Resource.Id.languageContainer);
            _languageContainer.ReadOnly = true;
            _languageContainer.SetActionIconSource(Resource.Drawable.chevron_right);
            _languageContainer.TitleText = LanguageResolver.Language;

            _measurementUnitsContainer = _view.FindViewById<TalsaTixInputField>(Resource.Id.measurementUnitsContainer);
            _measurementUnitsContainer.ReadOnly = true;
            _measurementUnitsContainer.SetActionIconSource(Resource.Drawable.chevron_right);
            _measurementUnitsContainer.TitleText = LanguageResolver.MeasurementUnits;

            _consumptionUnitsContainer = _view.FindViewById<TalsaTixInputField>(Resource.Id.consumptionUnitsContainer);
            _consumptionUnitsContainer.ReadOnly = true;
            _consumptionUnitsContainer.SetActionIconSource(Resource.Drawable.chevron_right);
            _consumptionUnitsContainer.TitleText = LanguageResolver.ConsumptionUnits;

            _mapRefreshRateContainer = _view.FindViewById<TalsaTixInputField>(Resource.Id.mapRefreshRateContainer);
            _mapRefreshRateContainer.ReadOnly = true;
            _mapRefreshRateContainer.SetActionIconSource(Resource.Drawable.chevron_right);
            _mapRefreshRateContainer.TitleText = LanguageResolver.MapRefreshRate;

            _serverContainer = _view.FindViewById<TalsaTixInputField>(Resource.Id.serverContainer);
            _serverContainer.ReadOnly = true;
            _serverContainer.SetActionIconSource(Resource.Drawable.chevron_right);
            _serverContainer.TitleText = LanguageResolver.Server;

            _displayFormatContainer = _view.FindViewById<TalsaTixInputField>(Resource.Id.displayFormatContainer);
            _displayFormatContainer.ReadOnly = true;
            _displayFormatContainer.SetActionIconSource(Resource.Drawable.chevron_right);
            _displayFormatContainer.TitleText = LanguageResolver.DisplayFormat;

            // A typed binding set lets the binding expressions name fragment and view model
            // members directly.
            _bindingSet = this.CreateBindingSet<RegionalAndProfileSettingsFragment, RegionalAndProfileSettingsViewModel>();

            // Each tab gets its label and its click command from the view model. Which tab looks
            // selected follows the view model flag bound just below, not the click itself.
            _bindingSet.Bind(_personalDetailsTab).For(v => v.Text).To(vm => vm.PersonalDetailsLabel);
            _bindingSet.Bind(_personalDetailsTab).For(v => v.BindClick()).To(vm => vm.PersonalDetailsCommand);

            _bindingSet.Bind(_regionalSettingsTab).For(v => v.Text).To(vm => vm.RegionalSettingsLabel);
            _bindingSet.Bind(_regionalSettingsTab).For(v => v.BindClick()).To(vm => vm.RegionalSettingsCommand);
            // Binds this fragment's own property, so a change of the view model flag calls the
            // IsPersonalDetailsSelected setter.
            _bindingSet.Bind(this).For(v => v.IsPersonalDetailsSelected).To(vm => vm.IsPersonalDetailsSelected);

            _bindingSet.Bind(_countryContainer)
                .For(c => c.BindClick()).To(vm => vm.CountryCommand);
            // The row shows the Name of the selected country object, not the object itself. The
            // language, unit and display format rows follow the same pattern.
            _bindingSet.Bind(_countryContainer.ReadonlyTextView).For(v => v.Text).To(vm => vm.Country.Name);

            _bindingSet.Bind(_languageContainer)
                .For(c => c.BindClick()).To(vm => vm.LanguageCommand);
            _bindingSet.Bind(_languageContainer.ReadonlyTextView).For(v => v.Text).To(vm => vm.Language.Name);

            _bindingSet.Bind(_measurementUnitsContainer)
                .For(c => c.BindClick()).To(vm => vm.MeasurementTypeCommand);
            _bindingSet.Bind(_measurementUnitsContainer.ReadonlyTextView).For(v => v.Text).To(vm => vm.MeasurementUnitType.Name);

            _bindingSet.Bind(_consumptionUnitsContainer)
                .For(c => c.BindClick()).To(vm => vm.ConsumptionTypeCommand);
            _bindingSet.Bind(_consumptionUnitsContainer.ReadonlyTextView).For(v => v.Text).To(vm => vm.ConsumptionUnitType.Name);

            _bindingSet.Bind(_mapRefreshRateContainer)
                .For(c => c.BindClick()).To(vm => vm.MapRefreshRateCommand);
            // Map refresh rate and server name are bound as direct values rather than through a
            // Name property.
            _bindingSet.Bind(_mapRefreshRateContainer.ReadonlyTextView).For(v => v.Text).To(vm => vm.MapRefreshRate);

            _bindingSet.Bind(_serverContainer)
                .For(c => c.BindClick()).To(vm => vm.ServerCommand);
            _bindingSet.Bind(_serverContainer.ReadonlyTextView).For(v => v.Text).To(vm => vm.ServerName);
            // Server row visibility follows IsServerListVisible through the MvvmCross visibility
            // converter: true shows the row, false hides it.
            _bindingSet.Bind(_serverContainer).For(v => v.Visibility).To(vm => vm.IsServerListVisible).WithConversion<MvvmCross.Plugin.Visibility.MvxVisibilityValueConverter>();

            _bindingSet.Bind(_displayFormatContainer)
                .For(c => c.BindClick()).To(vm => vm.DisplayFormatCommand);
            _bindingSet.Bind(_displayFormatContainer.ReadonlyTextView).For(v => v.Text).To(vm => vm.DisplayFormat.Name);

            _bindingSet.Bind(_dateFormatLabel).For(v => v.Text).To(vm => vm.DateFormatLabel);
            // Date, time and number values all read from the same DisplayFormat object. Choosing
            // another display format therefore refreshes all three, along with the display format
            // row itself.
            _bindingSet.Bind(_dateFormatValue).For(v => v.Text).To(vm => vm.DisplayFormat.ShortDatePattern);

            _bindingSet.Bind(_timeFormatLabel).For(v => v.Text).To(vm => vm.TimeFormatLabel);
            _bindingSet.Bind(_timeFormatValue).For(v => v.Text).To(vm => vm.DisplayFormat.ShortTimePattern);

            _bindingSet.Bind(_numberFormatLabel).For(v => v.Text).To(vm => vm.NumberFormatLabel);
            _bindingSet.Bind(_numberFormatValue).For(v => v.Text).To(vm => vm.DisplayFormat.PositiveNumberPattern);

            _bindingSet.Bind(_displayTimezoneTitle).For(v => v.Text).To(vm => vm.DisplayTimezoneAbbreviationsLabel);
            _bindingSet.Bind(_displayTimezoneCheckbox).For(v => v.BindClick()).To(vm => vm.DisplayTimezoneCommand);
            // The dictionary maps the bool to a drawable id: when DisplayTimezone is true the
            // checkbox shows check_box_checked, and when it is false it shows check_box_unchecked.
            _bindingSet.Bind(_displayTimezoneCheckbox).For(v => v.BindDrawableId()).To(vm => vm.DisplayTimezone)
                .WithDictionaryConversion(new System.Collections.Generic.Dictionary<bool, int>() {
                    {true, Resource.Drawable.check_box_checked },
                    {false, Resource.Drawable.check_box_unchecked },
                });

            // Nothing is bound until Apply runs. It comes after every lookup and Bind call, so the
            // first value pushed into IsPersonalDetailsSelected finds the tabs and panels already
            // assigned.
            _bindingSet.Apply();

            // Returns the same root view the base class produced, now with its bindings active.
            return _view;
        }
    }
}
