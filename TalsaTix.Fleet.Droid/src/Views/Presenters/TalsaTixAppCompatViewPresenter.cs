/*
 * Changes how MvvmCross shows views. Intents for the login and navigation-container screens clear
 * the task, fragments outside the navigation fragment get slide and fade animations, and closing a
 * fragment pops the back stack or else removes the fragment by tag. Showing any fragment also
 * starts hiding the soft keyboard when the current activity implements IBaseActivity.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Android.Content;
using AndroidX.Fragment.App;
using Android.Runtime;
using Android.Util;
using Android.Views.InputMethods;
using Android.Widget;
using TalsaTix.Fleet.Core.ViewModels.Auth;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using TalsaTix.Fleet.Droid.Views.Interfaces;
using TalsaTix.Fleet.Droid.Views.Navigation;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace TalsaTix.Fleet.Droid.Views.Presenters
{
    sealed internal class TalsaTixAppCompatViewPresenter : MvxAppCompatViewPresenter
    {
        internal TalsaTixAppCompatViewPresenter(IEnumerable<Assembly> androidViewAssemblies)
              : base(androidViewAssemblies)
        {
        }

        /// <summary>
        /// NewTask with ClearTask starts the target with all earlier activities removed, so Back
        /// cannot return to them. Login clears the task unless it comes from the splash screen. The
        /// navigation container clears it only when reached from login or first login.
        /// </summary>
        protected override Intent CreateIntentForRequest(MvxViewModelRequest request)
        {
            var intent = base.CreateIntentForRequest(request);
            if (CurrentActivity != null)
            {
                if (request.ViewModelType == typeof(LoginViewModel) && CurrentActivity.GetType() != typeof(SplashActivity))
                {
                    intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                }

                if (request.ViewModelType == typeof(NavigationContainerViewModel))
                {
                    if (CurrentActivity.GetType() == typeof(LoginActivity) || CurrentActivity.GetType() == typeof(FirstLoginActivity))
                    {
                        intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                    }
                }
            }

            return intent;
        }

        /// <summary>
        /// The attribute is changed in place before the base call; fragments hosted by
        /// NavigationFragment keep whatever animations their attribute already has.
        /// </summary>
        protected override Task<bool> ShowFragment(Type view, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            if (attribute.FragmentHostViewType != typeof(NavigationFragment))
            {

                attribute.EnterAnimation = Resource.Animation.push_in_right;
                attribute.ExitAnimation = Resource.Animation.fade_out;
                attribute.PopEnterAnimation = Resource.Animation.fade_in;
                attribute.PopExitAnimation = Resource.Animation.push_out_right;
            }
            if (CurrentActivity is IBaseActivity currentActivity)
            {
                // The task is not awaited, so the fragment is shown without waiting for the
                // keyboard to hide.
                Task.Run(currentActivity.HideSoftKeyboard);
            }
            return base.ShowFragment(view, attribute, request);
        }

        /// <summary>
        /// Returns true when something was closed. If the back stack has any entry, its top entry
        /// is popped whatever the tag. Only when the back stack is empty is the fragment found by
        /// the attribute's Tag and removed. It returns false when neither applies.
        /// </summary>
        protected override bool TryPerformCloseFragmentTransaction(FragmentManager fragmentManager, MvxFragmentPresentationAttribute fragmentAttribute)
        {
            var tag = fragmentAttribute.Tag;
            if (fragmentManager.BackStackEntryCount > 0)
            {
                fragmentManager.PopBackStackImmediate();
                // A pop has no transaction or fragment to report, so both are passed as null.
                OnFragmentPopped(null, null, fragmentAttribute);
                return true;
            }
            else if (fragmentManager.Fragments.Count > 0 && fragmentManager.FindFragmentByTag(tag) != null)
            {
                var fragmentTransaction = fragmentManager.BeginTransaction();

                Fragment frag = fragmentManager.FindFragmentByTag(tag);

                // int.MinValue means no transition style was set on the attribute.
                if (fragmentAttribute.TransitionStyle != int.MinValue)
                {
                    fragmentTransaction.SetTransitionStyle(fragmentAttribute.TransitionStyle);
                }
                fragmentTransaction.Remove(frag);

                // CommitAllowingStateLoss lets the removal go ahead even after the activity has
                // saved its state.
                fragmentTransaction.CommitAllowingStateLoss();

                OnFragmentPopped(fragmentTransaction, frag, fragmentAttribute);

                return true;
            }

            return false;
        }
    }
}
