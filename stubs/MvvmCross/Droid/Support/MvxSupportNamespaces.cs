// Stands in for MvvmCross support packages whose namespaces the app imports without using their types (Core.UI, Design, Fragment, AppCompat.WidgetsBinding.Target).
namespace MvvmCross.Droid.Support.Core.UI
{
    internal static class MvxCoreUiNamespace { }
}

namespace MvvmCross.Droid.Support.Design
{
    internal static class MvxDesignNamespace { }
}

namespace MvvmCross.Droid.Support.Fragment
{
    internal static class MvxFragmentNamespace { }
}

namespace MvvmCross.Droid.Support.V7.AppCompat.WidgetsBinding.Target
{
    internal static class MvxWidgetsBindingNamespace { }
}
