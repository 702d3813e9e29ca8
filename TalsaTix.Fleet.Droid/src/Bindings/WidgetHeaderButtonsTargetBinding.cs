/*
 * Fills a widget header layout with buttons described by a collection of button view models. Each
 * model's position and 1-based ordinal pick one of the header's fixed image buttons. The model's
 * icon, visibility, enabled state and tag are copied onto that button, and a click listener runs
 * its command. Property changes on a model find its button again by that tag and refresh it.
 * Subscriptions, listeners and models share one token list, which is emptied on every new
 * collection and on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using TalsaTix.Fleet.Common.Enums;
using TalsaTix.Fleet.Core.Helpers;
using TalsaTix.Fleet.Core.ViewModels.Dashboard;
using TalsaTix.Fleet.Droid.Classes.Helpers;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;

namespace TalsaTix.Fleet.Droid.Bindings
{
    internal static class WidgetHeaderButtonsExtensions
    {
        /// <summary>
        /// Only Edit and Upload have header icons; any other type throws when a button is drawn.
        /// </summary>
        internal static int ToResourceIcon(this WidgetHeaderButtonType type)
        {
            switch (type)
            {
                case WidgetHeaderButtonType.Edit:
                    return Resource.Drawable.icon_edit;
                case WidgetHeaderButtonType.Upload:
                    return Resource.Drawable.icon_upload;
                default:
                    throw new ArgumentOutOfRangeException(
                        nameof(type),
                        "No matching icon found for WidgetHeaderButtonType"
                    );
            }
        }
    }

    internal class WidgetHeaderButtonsTargetBinding : MvxAndroidTargetBinding<LinearLayout,
        MvxObservableCollection<WidgetHeaderButtonViewModel>>
    {
        internal const string BindingName = "Buttons";
        /// <summary>
        /// Holds everything released when the collection is replaced or the binding is disposed:
        /// property change subscriptions, click listeners and the button view models.
        /// </summary>
        private readonly List<IDisposable> _tokens;
        private MvxObservableCollection<WidgetHeaderButtonViewModel> _widgetHeaderButtons;
        private readonly TextView _widgetTitle;
        /// <summary>
        /// Each side has one slot, the edit button on the right and the upload button on the left,
        /// both looked up once in the constructor.
        /// </summary>
        private readonly ImageButton[] _rightButtons;
        private readonly ImageButton[] _leftButtons;

        internal WidgetHeaderButtonsTargetBinding(LinearLayout target) : base(target)
        {
            var editButton = target.FindViewById<ImageButton>(Resource.Id.widget_header_edit_button);
            var uploadButton = target.FindViewById<ImageButton>(Resource.Id.widget_header_upload_button);
            _widgetTitle = target.FindViewById<TextView>(Resource.Id.widget_header_title);
            _tokens = new List<IDisposable>();
            _rightButtons = new[] {editButton};
            _leftButtons = new[] {uploadButton};
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        internal static IMvxPluginTargetBindingFactory Create()
        {
            return new MvxCustomBindingFactory<LinearLayout>(BindingName,
                header => new WidgetHeaderButtonsTargetBinding(header));
        }

        protected override void SetValueImpl(LinearLayout target,
            MvxObservableCollection<WidgetHeaderButtonViewModel> value)
        {
            _tokens.ClearAndDispose();
            // All slots are hidden first, so a slot with no model in the new collection stays
            // hidden.
            ResetButtonVisibility();
            _widgetHeaderButtons = value;

            for (var i = 0; i < _widgetHeaderButtons.Count; i++)
            {
                var button = _widgetHeaderButtons[i];
                ImageButton imageButton = null;
                // Ordinals start at 1 and each side holds one button, so only ordinal 1 maps to a
                // slot: Right with ordinal 1 gives _rightButtons[0], the edit button.
                var buttonIndex = button.Ordinal - 1;

                if (button.Position == AppBarButtonPosition.Right)
                {
                    imageButton = _rightButtons[buttonIndex];
                }
                else if (button.Position == AppBarButtonPosition.Left)
                {
                    imageButton = _leftButtons[buttonIndex];
                }

                // A position other than Right or Left leaves no button, and this exception stops
                // the whole update.
                if (imageButton == null)
                {
                    throw new InvalidOperationException("No matching widget header button found");
                }

                _tokens.Add(button.WeakSubscribe(ViewModelPropertyChanged));
                UpdateWidgetHeaderButton(imageButton, button);
                // The listener gets the model's command and interaction, and it goes into the
                // token list along with the model, so both are handed to ClearAndDispose with the
                // subscription.
                var clickListener = new MenuClickListener(button.Command, button.Interaction);
                imageButton.SetOnClickListener(clickListener);
                _tokens.Add(clickListener);
                _tokens.Add(button);
            }
        }

        private void ResetButtonVisibility()
        {
            foreach (var imageButton in _rightButtons)
            {
                imageButton.Visibility = ViewStates.Gone;
            }

            foreach (var imageButton in _leftButtons)
            {
                imageButton.Visibility = ViewStates.Gone;
            }
        }

        private void ViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is WidgetHeaderButtonViewModel buttonViewModel)
            {
                // The button is found by the tag that UpdateWidgetHeaderButton writes, not by
                // position, so it must have been drawn at least once.
                var imageButton = Target.FindViewWithTag(buttonViewModel.ToTag()) as ImageButton;
                UpdateWidgetHeaderButton(imageButton, buttonViewModel);
                UpdateWidgetHeaderButtonViewModel(buttonViewModel);
            }
        }

        private static void UpdateWidgetHeaderButton(ImageButton imageView,
            WidgetHeaderButtonViewModel buttonViewModel)
        {
            imageView.SetImageResource(buttonViewModel.Type.ToResourceIcon());
            // A button shows only when the model can show and is visible; either being false hides
            // it.
            imageView.Visibility = buttonViewModel.CanShow && buttonViewModel.IsVisible
                ? ViewStates.Visible
                : ViewStates.Gone;
            imageView.Enabled = buttonViewModel.IsEnabled;
            imageView.Tag = buttonViewModel.ToTag();
        }

        private void UpdateWidgetHeaderButtonViewModel(WidgetHeaderButtonViewModel buttonViewModel)
        {
            // Single throws unless exactly one entry in the stored collection has the same ordinal
            // and position as the changed model.
            var matchingButton =
                _widgetHeaderButtons.Single(x => x.Ordinal == buttonViewModel.Ordinal &&
                                                 x.Position == buttonViewModel.Position);
            var index = _widgetHeaderButtons.IndexOf(matchingButton);

            if (index != -1)
            {
                _widgetHeaderButtons[index] = buttonViewModel;
            }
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
