// Stands in for Android (Mono.Android / AndroidX / Material): Android.Resource, the framework resource ids (android.R) the app and the stand-ins name; Android.Manifest permissions.
using Android.Runtime;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
        }
    }

    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Content = 16908290;
            public const int List = 16908298;
            public const int Message = 16908299;
            public const int Title = 16908310;
            public const int Button1 = 16908313;
            public const int Button2 = 16908314;
            public const int Button3 = 16908315;
            public const int Home = 16908332;
        }

        public sealed class Layout
        {
            [Register("simple_list_item_single_choice")] public const int SimpleListItemSingleChoice = 17367055;
            [Register("select_dialog_item")] public const int SelectDialogItem = 17367057;
        }

        public sealed class Style
        {
            public const int ThemeTranslucentNoTitleBar = 16973840;
        }
    }
}
