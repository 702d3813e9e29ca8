// Stands in for MvvmCross.Core and MvvmCross.Platforms.Android.Core: the setup that fills the IoC container, registries, presenter and core app, run once per process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using MvvmCross.Base;
using MvvmCross.Binding.Bindings;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;
using MvvmCross.Core;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Core
{
    public abstract class MvxSetup
    {
        internal static Type RegisteredSetupType;
        internal static Assembly[] RegisteredAssemblies = new Assembly[0];

        public static void RegisterSetupType<TSetup>(params Assembly[] assemblies) where TSetup : MvxSetup
        {
            RegisteredSetupType = typeof(TSetup);
            RegisteredAssemblies = assemblies ?? new Assembly[0];
        }

        public virtual IEnumerable<Assembly> GetViewModelAssemblies() => new[] { GetType().Assembly };
        public virtual IEnumerable<Assembly> GetViewAssemblies() => new[] { GetType().Assembly };
        protected virtual IEnumerable<Assembly> ValueConverterAssemblies => GetViewAssemblies().Concat(GetViewModelAssemblies()).Distinct();
        protected virtual void InitializeFirstChance() { }
        protected virtual void InitializeLastChance() { }
        protected abstract IMvxApplication CreateApp();
        protected virtual IMvxLogProvider CreateLogProvider() => new MvxLogProvider();
    }

    public static class MvxSetupExtensions
    {
        public static void RegisterSetupType<TSetup>(this object platformApplication, params Assembly[] assemblies) where TSetup : MvxSetup
            => MvxSetup.RegisterSetupType<TSetup>(assemblies);
    }
}

namespace MvvmCross.Platforms.Android.Core
{
    public abstract class MvxAndroidSetup : MvxSetup
    {
        protected Context ApplicationContext { get; private set; }

        public void PlatformInitialize(Context applicationContext) => ApplicationContext = applicationContext;

        protected virtual IEnumerable<Assembly> AndroidViewAssemblies => GetViewAssemblies().Concat(MvxSetup.RegisteredAssemblies).Distinct();
        protected virtual IMvxAndroidViewPresenter CreateViewPresenter() => new MvxAndroidViewPresenter(AndroidViewAssemblies);
        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry) { }

        protected virtual void FillValueConverters(IMvxValueConverterRegistry registry)
        {
            var lookup = (MvxValueConverterRegistry)registry;
            foreach (var assembly in ValueConverterAssemblies)
                lookup.Fill(assembly);
            lookup.AddOrOverwriteFrom(typeof(Plugin.Visibility.MvxVisibilityValueConverter));
            lookup.AddOrOverwriteFrom(typeof(Plugin.Visibility.MvxInvertedVisibilityValueConverter));
        }

        /// <summary>
        /// In this stub, one call does the whole setup. MvvmCross splits setup into
        /// InitializePrimary and InitializeSecondary.
        /// </summary>
        public virtual void Initialize()
        {
            var ioc = Mvx.IoCProvider;
            ioc.RegisterSingleton(ioc);
            MvxMainThreadDispatcher.Post = action => new Handler(Looper.MainLooper).Post(action);
            MvxMainThreadDispatcher.IsOnMainThread = () => Looper.MainLooper.IsCurrentThread;
            ioc.RegisterSingleton<IMvxMainThreadAsyncDispatcher>(MvxMainThreadDispatcher.Instance);

            var context = ApplicationContext ?? Application.Context;
            ioc.RegisterSingleton<IMvxAndroidGlobals>(new MvxAndroidGlobals(context, GetType().Assembly));
            var monitor = new MvxAndroidLifetimeMonitor();
            (context as Application ?? Application.Current).RegisterActivityLifecycleCallbacks(monitor);
            ioc.RegisterSingleton<IMvxAndroidCurrentTopActivity>(monitor);
            ioc.RegisterSingleton(monitor);

            var logProvider = CreateLogProvider();
            ioc.RegisterSingleton(logProvider);
            ioc.RegisterSingleton(logProvider.GetLogFor("Mvx"));

            InitializeFirstChance();

            ioc.LazyConstructAndRegisterSingleton<IMvxMessenger, MvxMessengerHub>();
            var navigation = new MvxNavigationService();
            ioc.RegisterSingleton<IMvxNavigationService>(navigation);

            var presenter = CreateViewPresenter();
            if (presenter is MvxAndroidViewPresenter androidPresenter)
                androidPresenter.AddViewModelAssemblies(GetViewModelAssemblies());
            ioc.RegisterSingleton<IMvxAndroidViewPresenter>(presenter);
            ioc.RegisterSingleton<IMvxViewPresenter>(presenter);
            var dispatcher = new MvxViewDispatcher(presenter);
            ioc.RegisterSingleton<IMvxViewDispatcher>(dispatcher);
            navigation.ViewDispatcher = dispatcher;

            var targets = new MvxTargetBindingFactoryRegistry();
            MvxAndroidBindingBuilder.FillTargetFactories(targets);
            FillTargetFactories(targets);
            MvxFullBinding.TargetRegistry = targets;
            ioc.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(targets);
            var converters = new MvxValueConverterRegistry();
            FillValueConverters(converters);
            ioc.RegisterSingleton<IMvxValueConverterLookup>(converters);
            ioc.RegisterSingleton<IMvxValueConverterRegistry>(converters);
            if (!LayoutInflater.ShortNameNamespaces.Contains("MvvmCross.Platforms.Android.Binding.Views"))
                LayoutInflater.ShortNameNamespaces.Add("MvvmCross.Platforms.Android.Binding.Views");

            var app = CreateApp();
            ioc.RegisterSingleton(app);
            app.Initialize();

            InitializeLastChance();
        }
    }

    public abstract class MvxAndroidSetup<TApplication> : MvxAndroidSetup where TApplication : class, IMvxApplication
    {
        protected override IMvxApplication CreateApp() => Mvx.IoCProvider.IoCConstruct<TApplication>();
        public override IEnumerable<Assembly> GetViewModelAssemblies() => new[] { typeof(TApplication).Assembly };
    }

    // Runs the app's setup once: the type registered with RegisterSetupType, else the one MvxAndroidSetup subclass found.
    public class MvxAndroidSetupSingleton
    {
        static MvxAndroidSetupSingleton _instance;
        readonly Context _context;
        bool _initialized;

        MvxAndroidSetupSingleton(Context context) { _context = context; }

        public static MvxAndroidSetupSingleton EnsureSingletonAvailable(Context applicationContext)
            => _instance ??= new MvxAndroidSetupSingleton(applicationContext?.ApplicationContext ?? applicationContext);

        public virtual void EnsureInitialized()
        {
            if (_initialized)
                return;
            _initialized = true;
            var type = MvxSetup.RegisteredSetupType ?? AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .FirstOrDefault(t => typeof(MvxAndroidSetup).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters)
                ?? throw new InvalidOperationException("No MvvmCross setup type registered or found");
            var setup = (MvxAndroidSetup)Activator.CreateInstance(type);
            setup.PlatformInitialize(_context);
            setup.Initialize();
        }

        // Forgets the running setup (tests start the app afresh).
        public static void Reset()
        {
            _instance = null;
            Mvx.IoCProvider = null;
        }
    }
}

namespace MvvmCross.Platforms.Android
{
    // Follows activity lifecycles: the top activity is the last one created or resumed that is not destroyed.
    public class MvxAndroidLifetimeMonitor : Java.Lang.Object, Application.IActivityLifecycleCallbacks, IMvxAndroidCurrentTopActivity
    {
        readonly List<Activity> _live = new List<Activity>();

        public event EventHandler<Activity> ActivityStarted;

        public Activity Activity
        {
            get
            {
                lock (_live)
                    return _live.LastOrDefault(a => !a.IsFinishing) ?? _live.LastOrDefault();
            }
        }

        void MoveToTop(Activity activity)
        {
            lock (_live)
            {
                _live.Remove(activity);
                _live.Add(activity);
            }
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => MoveToTop(activity);

        public void OnActivityStarted(Activity activity)
        {
            MoveToTop(activity);
            ActivityStarted?.Invoke(this, activity);
        }

        public void OnActivityResumed(Activity activity) => MoveToTop(activity);
        public void OnActivityPaused(Activity activity) { }
        public void OnActivityStopped(Activity activity) { }
        public void OnActivitySaveInstanceState(Activity activity, Bundle outState) { }
        public void OnActivityDestroyed(Activity activity) { lock (_live) _live.Remove(activity); }
    }
}
