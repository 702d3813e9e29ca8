// Stands in for Android (Mono.Android): Android.App.DialogFragment, the platform dialog fragment (here over the AndroidX one).
using System;
using Android.Runtime;

namespace Android.App
{
    public class DialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        public DialogFragment() { }
        protected DialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
