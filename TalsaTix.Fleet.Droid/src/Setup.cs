/*
 * Configures MvvmCross for the Android side of the app on top of the core App. It picks the view
 * presenter, fills the IoC container with the Android implementations of the platform service
 * interfaces, and registers the value converters and target bindings that layouts and binding sets
 * refer to by name. MvvmCross calls each of these overrides itself during setup, so none is called
 * from app code. The services are registered in InitializeFirstChance, early in that setup, so
 * view models and core code can then resolve them by interface.
 */
using MvvmCross;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Platforms.Android.Presenters;
using TalsaTix.Fleet.Core;
using TalsaTix.Fleet.Droid.Bindings;
using TalsaTix.Fleet.Droid.Classes.Bindings;
using TalsaTix.Fleet.Droid.Controls;
using TalsaTix.Fleet.Droid.Converters;
using TalsaTix.Fleet.Droid.Platform.Application;
using TalsaTix.Fleet.Droid.Platform.DataSecurity;
using TalsaTix.Fleet.Droid.Platform.Files;
using TalsaTix.Fleet.Droid.Platform.PictureChooser;
using TalsaTix.Fleet.Droid.Platform.Scanner;
using TalsaTix.Fleet.Droid.Platform.UserInteraction;
using TalsaTix.Fleet.Droid.Views.Presenters;
using TalsaTix.Fleet.Utilities.Platform.Application;
using TalsaTix.Fleet.Utilities.Platform.DataSecurity;
using TalsaTix.Fleet.Utilities.Platform.Files;
using TalsaTix.Fleet.Utilities.Platform.PictureChooser;
using TalsaTix.Fleet.Utilities.Platform.Scanner;
using TalsaTix.Fleet.Utilities.Platform.System;
using TalsaTix.Fleet.Utilities.Platform.UserInteraction;
using SystemActions = TalsaTix.Fleet.Droid.Platform.System.SystemActions;
using SystemConfiguration = TalsaTix.Fleet.Droid.Platform.System.SystemConfiguration;

namespace TalsaTix.Fleet.Droid
{
    /// <summary>
    /// The MvvmCross setup: the app's presenter, its platform services, value converters and custom
    /// target bindings, on top of the core App.
    /// </summary>
    public class Setup : MvxAppCompatSetup<App>
    {
        /// <summary>
        /// The presenter gets the view assemblies so it can find view types and their presentation
        /// attributes, such as the MvxFragmentPresentation on the asset pickers, when a view model
        /// is shown.
        /// </summary>
        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            return new TalsaTixAppCompatViewPresenter(AndroidViewAssemblies);
        }

        protected override void InitializeFirstChance()
        {
            base.InitializeFirstChance();
            var ioc = Mvx.IoCProvider;
            // Most services are built right here as instances, so their constructors run during
            // setup, before any view is shown.
            ioc.RegisterSingleton<IUserInteraction>(new UserInteraction());
            // IDropDown gets a factory instead, so its DropDown is built on the first resolve, and
            // that one instance is reused after that.
            ioc.RegisterSingleton<IDropDown>(() => new DropDown());
            ioc.RegisterSingleton<IDataSecurityProvider>(new DataSecurityProvider());
            ioc.RegisterSingleton<IFileHelper>(new FileHelper());
            ioc.RegisterSingleton<ISystemActions>(new SystemActions());
            ioc.RegisterSingleton<ISystemConfiguration>(new SystemConfiguration());
            ioc.RegisterSingleton<IBarcodeScanner>(new BarcodeScanner());
            ioc.RegisterSingleton<IApplicationConfiguration>(new ApplicationConfiguration());
            // PictureChooser is also built on first resolve. Any constructor arguments it has are
            // resolved from the container at that time.
            ioc.LazyConstructAndRegisterSingleton<IPictureChooser, PictureChooser>();
        }

        /// <summary>
        /// Each converter goes under its class name less "Converter" (and "Value"), as layouts name it.
        /// </summary>
        protected override void FillValueConverters(IMvxValueConverterRegistry registry)
        {
            // AddOrOverwrite replaces any converter already registered under the same name, so
            // these win over a base converter with that name.
            base.FillValueConverters(registry);
            registry.AddOrOverwrite("AssetDefaultImage", new AssetDefaultImageConverter());
            registry.AddOrOverwrite("AssetImageUrl", new AssetImageUrlConverter());
            registry.AddOrOverwrite("CoordinateToLatLng", new CoordinateToLatLngValueConverter());
            registry.AddOrOverwrite("HexToDrawable", new HexToDrawableConverter());
            registry.AddOrOverwrite("QuicklinksImage", new QuicklinksImageConverter());
            registry.AddOrOverwrite("SubscriptionBannerBackgroundColor", new SubscriptionBannerBackgroundColorConverter());
            registry.AddOrOverwrite("SubscriptionBannerTextColor", new SubscriptionBannerTextColorConverter());
            registry.AddOrOverwrite("SubscriptionBannerVisibility", new SubscriptionBannerVisibilityConverter());
        }

        /// <summary>
        /// Each custom binding goes under the name its Bind...() extension returns.
        /// </summary>
        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            base.FillTargetFactories(registry);
            // Each Create() returns a factory that carries its own target type and binding name.
            // The array only gathers the factories for the loop, so adding a binding means adding
            // its Create() here.
            var factories = new[]
            {
                AnimatedVisibilityBinding.Create(), AppBarButtonsTargetBinding.Create(), IconPreviewBinding.Create(),
                LoadingIndicatorTargetBinding.Create(), MapOverlayColorTargetBinding.Create(), MarkerLocationTargetBinding.Create(),
                MvxSpinnerSelectedStringTargetBinding.Create(), NotificationBadgeTargetBinding.Create(), ViewSwitcherTargetBinding.Create(),
                WidgetHeaderButtonsTargetBinding.Create(), MvxImageAssetImageTargetBinding.Create(), HapticClickTargetBinding.Create(),
                TalsaTixInputFieldActionIconTargetBinding.Create(), TalsaTixInputFieldDateTargetBinding.Create(),
                TalsaTixInputFieldFocusTargetBinding.Create(), TalsaTixInputFieldErrorTargetBinding.Create(), TalsaTixInputFieldTextTargetBinding.Create(),
            };
            foreach (var factory in factories)
            {
                // As with converters, a factory whose type and name are already registered
                // replaces the earlier one.
                registry.AddOrOverwrite(factory);
            }

            // A field's selector is the selected string of its spinner.
            registry.RegisterCustomBindingFactory<TalsaTixInputField>(MvxSpinnerSelectedStringTargetBinding.BindingName,
                field => new MvxSpinnerSelectedStringTargetBinding(field.Spinner));
            // A profile picture's data, drawn as the overflow menu draws it.
            registry.RegisterCustomBindingFactory<Android.Widget.ImageView>("ProfileImage",
                view => new MvvmCross.Platforms.Android.Binding.Target.MvxViewSetterBinding<Android.Widget.ImageView, byte[]>(view, (v, data) => v.SetProfileImageDrawable(data, v.Resources)));
        }
    }
}
