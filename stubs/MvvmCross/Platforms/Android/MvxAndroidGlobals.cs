// Stands in for MvvmCross.Platforms.Android: the Android globals and the current top activity.
using Android.App;
using Android.Content;

namespace MvvmCross.Platforms.Android
{
    public interface IMvxAndroidGlobals
    {
        string ExecutableNamespace { get; }
        System.Reflection.Assembly ExecutableAssembly { get; }
        Context ApplicationContext { get; }
    }

    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
    }

    public class MvxAndroidGlobals : IMvxAndroidGlobals
    {
        public MvxAndroidGlobals(Context applicationContext, System.Reflection.Assembly executableAssembly)
        {
            ApplicationContext = applicationContext;
            ExecutableAssembly = executableAssembly;
        }

        /// <summary>
        /// This is the assembly name; MvvmCross passes the setup type's namespace.
        /// </summary>
        public string ExecutableNamespace => ExecutableAssembly?.GetName().Name;
        public System.Reflection.Assembly ExecutableAssembly { get; }
        public Context ApplicationContext { get; }
    }
}
