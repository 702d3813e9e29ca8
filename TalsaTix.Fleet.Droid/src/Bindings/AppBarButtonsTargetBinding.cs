/*
 * Drives a toolbar's four fixed image buttons (two right, two left) from a collection of app bar
 * button view models. Each new collection tears down the previous subscriptions, listeners and
 * view models, hides every slot, then fills the slots named by each item's Position and Ordinal.
 * Later property changes on an item re-render its button, which is found by the tag written during
 * rendering, and then re-centre the page title. All per-value resources live in one token list,
 * which is disposed both on the next value and when the binding is disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Java.Lang;
using Java.Util.Concurrent;
using TalsaTix.Fleet.Common.Enums;
using TalsaTix.Fleet.Core.Helpers;
using TalsaTix.Fleet.Core.ViewModels.Common;
using TalsaTix.Fleet.Droid.Classes.Helpers;
using TalsaTix.Fleet.Droid.Helpers;
using TalsaTix.Fleet.Droid.Views.Utils;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Droid.Support.Core.UI;
using MvvmCross.Droid.Support.Design;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace TalsaTix.Fleet.Droid.Bindings
{
    internal class AppBarButtonsTargetBinding : MvxAndroidTargetBinding<Toolbar, MvxObservableCollection<AppBarButtonViewModel>>
    {
        internal const string BindingName = "Buttons";

        /// <summary>
        /// Holds, for the current collection, each weak property subscription, each click listener
        /// and each button view model; ClearAndDispose on this list releases all of them together.
        /// </summary>
        private readonly List<IDisposable> _tokens;
        private MvxObservableCollection<AppBarButtonViewModel> _appbarButtons;
        private readonly TextView _pageTitle;
        private readonly ImageButton[] _rightButtons;
        private readonly ImageButton[] _leftButtons;

        internal AppBarButtonsTargetBinding(Toolbar target) : base(target)
        {
            var rightButton1 = target.FindViewById<ImageButton>(Resource.Id.appbarButtonRight1);
            var rightButton2 = target.FindViewById<ImageButton>(Resource.Id.appbarButtonRight2);

            var leftButton1 = target.FindViewById<ImageButton>(Resource.Id.appbarButtonLeft1);
            var leftButton2 = target.FindViewById<ImageButton>(Resource.Id.appbarButtonLeft2);

            _pageTitle = target.FindViewById<TextView>(Resource.Id.page_title);

            _tokens = new List<IDisposable>();

            _rightButtons = new[] { rightButton1, rightButton2 };
            _leftButtons = new[] { leftButton1, leftButton2 };
        }

        /// <summary>
        /// One-way only: the toolbar never writes back to the view model collection.
        /// </summary>
        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        internal static IMvxPluginTargetBindingFactory Create()
        {
            return new MvxCustomBindingFactory<Toolbar>(BindingName, toolbar => new AppBarButtonsTargetBinding(toolbar));
        }

        protected override void SetValueImpl(Toolbar target, MvxObservableCollection<AppBarButtonViewModel> value)
        {
            // Disposing the old tokens first stops the previous view models from raising changes
            // into buttons that are about to be reassigned.
            _tokens.ClearAndDispose();

            Target.Menu.Clear();
            // Every slot is hidden here, so a slot with no item in the new collection stays
            // hidden.
            ResetButtonVisibility();

            _appbarButtons = value;

            // The value must not be null, because Count is read without a check.
            for (var i = 0; i < _appbarButtons.Count; i++)
            {
                var buttonViewModel = _appbarButtons[i];
                ImageButton button = null;

                // Ordinal is 1-based. Ordinal 1 maps to index 0 and ordinal 2 to index 1; any
                // other ordinal makes the array access throw IndexOutOfRangeException.
                var n = buttonViewModel.Ordinal - 1;

                if (buttonViewModel.Position == AppBarButtonPosition.Right)
                    button = _rightButtons[n];
                else if (buttonViewModel.Position == AppBarButtonPosition.Left)
                    button = _leftButtons[n];

                // Reached when Position is neither Right nor Left, or when the layout lacked the
                // looked-up button id.
                if (button == null)
                    throw new InvalidOperationException("No matching app bar button found");

                _tokens.Add(buttonViewModel.WeakSubscribe(ViewModelPropertyChanged));
                // Rendering also stores the item's tag on the button, which
                // ViewModelPropertyChanged later uses to find this button again.
                UpdateAppBarButton(button, buttonViewModel);

                var listener = new MenuClickListener(buttonViewModel.Command, buttonViewModel.Interaction);
                button.SetOnClickListener(listener);
                _tokens.Add(listener);

                // The view model is added as a token, so it is disposed along with its
                // subscription when the next collection arrives or the binding is disposed.
                _tokens.Add(buttonViewModel);
            }

            UpdatePageTitleOffsets();
        }

        private void ResetButtonVisibility()
        {
            foreach (var button in _rightButtons)
            {
                button.Visibility = ViewStates.Gone;
            }

            foreach (var button in _leftButtons)
            {
                button.Visibility = ViewStates.Gone;
            }
        }

        private void UpdatePageTitleOffsets()
        {
            // Only IsVisible is counted, not CanShow. For example, two visible right buttons and
            // one hidden left button give OffsetPageTitle(2, 0).
            _pageTitle.OffsetPageTitle(_appbarButtons.Count(x => x.Position == AppBarButtonPosition.Right && x.IsVisible), _appbarButtons.Count(x => x.Position == AppBarButtonPosition.Left && x.IsVisible));
        }

        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is AppBarButtonViewModel buttonViewModel)
            {
                // The lookup depends on the tag set in UpdateAppBarButton matching the one ToTag
                // returns now.
                var view = Target.FindViewWithTag(buttonViewModel.ToTag()) as ImageButton;
                UpdateAppBarButton(view, buttonViewModel);

                UpdateAppBarButtonViewModel(buttonViewModel);
                UpdatePageTitleOffsets();
            }
        }

        private static void UpdateAppBarButton(ImageButton imageView, AppBarButtonViewModel buttonViewModel)
        {
            if (buttonViewModel.Type == AppBarButtonType.ProfileImage)
            {
                // ProfileImage buttons draw the view model's image data; every other type uses the
                // static icon mapped from its type.
                imageView.SetProfileImageDrawable(buttonViewModel.ProfileImageData, imageView.Resources);
            }
            else
            {
                imageView.SetImageResource(buttonViewModel.Type.ToResourceIcon());
            }

            // A button is shown only when both CanShow and IsVisible are true.
            imageView.Visibility = buttonViewModel.CanShow && buttonViewModel.IsVisible ? ViewStates.Visible : ViewStates.Gone;
            imageView.Enabled = buttonViewModel.IsEnabled;
            imageView.Tag = buttonViewModel.ToTag();
        }

        private void UpdateAppBarButtonViewModel(AppBarButtonViewModel buttonViewModel)
        {
            // Single throws if no item, or more than one item, shares this ordinal and position.
            // The match is then replaced in the collection by the sender.
            var oldButton = _appbarButtons.Single(x =>
                x.Ordinal == buttonViewModel.Ordinal &&
                x.Position == buttonViewModel.Position
            );

            var index = _appbarButtons.IndexOf(oldButton);

            if (index != -1)
                _appbarButtons[index] = buttonViewModel;
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                _tokens.ClearAndDispose();
            }

            base.Dispose(isDisposing);
        }
    }
}
