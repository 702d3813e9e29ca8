/*
 * Builds the overflow menu as a dialog that slides in from the right. It has a header with an
 * optional avatar, the username and the organisation name, then one row per menu item, and
 * expandable items open an animated list of sub-items. OnCreateView inflates the host layout and
 * calls SetupMenu, which makes every view in code using the visible display width, or a fixed side
 * width on tablets. OnResume then sizes the dialog window itself. Clicks run each item's command
 * and close the menu through the INavigationFragment given to the two-argument constructor, and
 * that fragment's IsMenuExpanded flag is cleared on dismissal.
 */
using System;
using System.Linq;

using Android.Animation;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AWidget = Android.Widget;
using MvvmCross.Base;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using TalsaTix.Fleet.Core.ViewModels.Menu;
using TalsaTix.Fleet.Droid.Views.Interfaces;
using TalsaTix.Fleet.Droid.Views.Navigation;
using TalsaTix.Fleet.Droid.Views.Utils;
using TalsaTix.Fleet.Language;
using MvvmCross.Binding.BindingContext;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using TalsaTix.Mobile.Core.WebApi.Shared;
using Color = Android.Graphics.Color;
using Orientation = Android.Widget.Orientation;

namespace TalsaTix.Fleet.Droid.Views.Menu
{
    using Constants = TalsaTix.Mobile.Core.WebApi.Shared.Constants;
    public class OverflowMenuFragment : MvxDialogFragment
    {
        private View _view;
        private LinearLayout _overflowMenu;
        public int TabBarHeight { get; set; }
        private NavigationViewModel ViewModel { get; set; }

        /// <summary>
        /// Receives close and toggle requests from the menu; it stays null when the framework
        /// rebuilds the menu with the parameterless constructor.
        /// </summary>
        private readonly INavigationFragment _navigationFragment;

        public OverflowMenuFragment(NavigationViewModel viewModel, INavigationFragment navigationFragment)
        {
            ViewModel = viewModel;
            _navigationFragment = navigationFragment;
        }

        /// <summary>
        /// Used by the framework to make the menu again when its activity is restored; with no view
        /// model to show, that menu closes at once.
        /// </summary>
        public OverflowMenuFragment()
        {
        }

        /// <summary>
        /// The layout must be inflated and _overflowMenu found before SetupMenu runs, because
        /// SetupMenu fills that container.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (ViewModel == null)
            {
                DismissAllowingStateLoss();
                return null;
            }
            // BindingInflate needs the binding context to be set first.
            this.EnsureBindingContextIsSet();
            _view = this.BindingInflate(Resource.Layout.fragment_overflow_menu, null);
            _overflowMenu = _view.FindViewById<LinearLayout>(Resource.Id.uxll_mainLayout);
            
            Dialog.Window.Attributes.WindowAnimations = Resource.Style.AnimationAppThemeSlideRightToLeft;
            Dialog.Window.SetGravity(GravityFlags.Top);
            // The visible display frame gives the menu's width on phones and the height passed to
            // SetupMenu.
            var displayRectangle = new Android.Graphics.Rect();
            Activity.Window.DecorView.GetWindowVisibleDisplayFrame(displayRectangle);
           
             var width = displayRectangle.Width();
            if (this.IsTablet())
            {
                width = (int)Resources.GetDimension(Resource.Dimension.side_fragment_max_width);
            }
            SetupMenu(width, displayRectangle.Height());

            return _view;
        }

        /// <summary>
        /// The key handler is attached to the dialog itself because the dialog, not the activity,
        /// gets key events while it is showing.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dialog = new Dialog(Activity, Theme);
            dialog.KeyPress += KeyPress;
            
            return dialog;
        }

        private void KeyPress(object sender, DialogKeyEventArgs e)
        {
            // Back goes to the navigation fragment's toggle instead of being handled here, so the
            // expanded state kept there changes along with the menu.
            if(e.KeyCode == Keycode.Back)
            {
                _navigationFragment.ToggleOverFlowMenu(true);
            }
        }

        /// <summary>
        /// Resizes the window on every resume. Phones fill the width, while tablets use the fixed
        /// side width pinned to the left. NotTouchModal lets touches outside the dialog reach the
        /// windows behind it.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            var displayRectangle = new Android.Graphics.Rect();
            Activity.Window.DecorView.GetWindowVisibleDisplayFrame(displayRectangle);
            if (Dialog != null)
            {
                int width = ViewGroup.LayoutParams.MatchParent; 
                // The visible frame already leaves out the status bar, so its height is the menu's.
                var height = displayRectangle.Height();
                if (this.IsTablet())
                {
                    width = (int)Resources.GetDimension(Resource.Dimension.side_fragment_max_width);
                    Dialog.Window.SetGravity(GravityFlags.Left | GravityFlags.Top);
                }

                Dialog.Window.SetLayout(width, height);
                Dialog.Window.SetFlags(WindowManagerFlags.NotTouchModal, WindowManagerFlags.NotTouchModal);
            }
        }


        /// <summary>
        /// Rebuilds the whole menu from ViewModel. RemoveAllViews runs first so that calling this
        /// again does not duplicate rows. Width and height are in pixels, and every row and sub-row
        /// is sized from width.
        /// </summary>
        public void SetupMenu(int width, int height)
        {
            _overflowMenu.RemoveAllViews();
            _overflowMenu.LayoutParameters = new LinearLayout.LayoutParams(width, height);
            _overflowMenu.SetBackgroundColor(Colors.MenuBackground);
            _overflowMenu.Orientation = Orientation.Vertical;

            var outsideLayout = new LinearLayout(Context) { LayoutParameters = new LinearLayout.LayoutParams(width, height) };
            outsideLayout.SetBackgroundColor(Colors.MenuBackground);
            outsideLayout.Orientation = Orientation.Vertical;

            var headerLayout = new LinearLayout(Context)
            {
                Orientation = Orientation.Horizontal
            };
            headerLayout.SetBackgroundColor(Colors.MenuHeaderBackground);
            // 7 dp padding on each side, converted to pixels for the screen's density.
            var px7 = (int)ImageHelper.DpToPx(7);
            headerLayout.SetPadding(px7, px7, px7, px7);

            // The avatar is added only when the permission map grants reading the personal profile
            // picture.
            if (ViewModel.Permissions[Constants.CorePermissions.CAN_READ_PERSONAL_PROFILE_PIC.Id])
            {
                var avatarView = CreateAvatarView();
                headerLayout.AddView(avatarView);
            }
            var textLayout = new LinearLayout(Context)
            {
                Orientation = Orientation.Vertical
            };
            TextView textViewUsername = new TextView(Context)
            {
                Text = ViewModel.ProfileUsername
            };
            textViewUsername.SetTextColor(Color.White);
            textViewUsername.SetTextSize(ComplexUnitType.Dip, 20);
            textLayout.AddView(textViewUsername);

            TextView textViewOrgName = new TextView(Context)
            {
                Text = ViewModel.SelectedOrgName
            };
            textViewOrgName.SetTextColor(Colors.TalsaTixGreen);
            textViewOrgName.SetTextSize(ComplexUnitType.Dip, 15);
            textViewOrgName.SetPadding(0, 10, 0, 0);
            textLayout.AddView(textViewOrgName);

            // A view's layout params are only created when it is added to a parent, so the margins
            // are set after AddView; the 10 is in raw pixels, not dp.
            LinearLayout.LayoutParams organizationNameParams = (LinearLayout.LayoutParams)textViewOrgName.LayoutParameters;
            organizationNameParams.SetMargins(10, 0, 0, 0);
            textViewOrgName.LayoutParameters = organizationNameParams;

            LinearLayout.LayoutParams usernameParams = (LinearLayout.LayoutParams)textViewUsername.LayoutParameters;
            usernameParams.SetMargins(10, 0, 0, 0);
            textViewUsername.LayoutParameters = usernameParams;
            headerLayout.AddView(textLayout);

            outsideLayout.AddView(headerLayout);

            // Counter for view ids given out in order across all rows; the click handler finds
            // views by offsets from a button's id.
            int nextViewId = 0;
            foreach (OverflowMenuItemViewModel menuItem in ViewModel.OverflowMenuItems)
            {
                // Each row is a 45 dp RelativeLayout. It holds a 40 dp button at the top, the
                // item's icon at the right, an arrow when the item has sub-items, and a 1 dp
                // separator at the bottom.
                RelativeLayout.LayoutParams buttonParams = new RelativeLayout.LayoutParams(width, (int)ImageHelper.DpToPx(45));
                var menu = new RelativeLayout(Context)
                {
                    LayoutParameters = buttonParams
                };
                var button = new Button(Context)
                {
                    Id = nextViewId++,
                    Text = menuItem.Title,
                };
                button.SetBackgroundColor(Colors.MenuBackground);
                button.SetTextColor(Color.White);
                button.Gravity = GravityFlags.Left | GravityFlags.CenterVertical;
                button.SetAllCaps(false);

                if (global::Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                {
                    button.StateListAnimator = null;
                }


                button.Click += (sender, e) =>
                {
                    // Items with a target, and the Selections item, close the menu and then run
                    // their command. Logout goes to the view model. Any other item is handled as
                    // an expandable header. Matching is done by comparing the title with the
                    // localized strings.
                    if (menuItem.NavigateTo != null || menuItem.Title == LanguageResolver.Selections)
                    {
                        _navigationFragment.CloseOverFlowMenu();
                        menuItem.ItemSelectedCommand.Execute();
                    }
                    else if (menuItem.Title == LanguageResolver.Logout)
                    {
                        ViewModel.LogoutFromMenu();
                    }
                    else
                    {
                        var senderButton = (AWidget.Button)sender;
                        // Each top-level item claims consecutive ids from nextViewId: the button, then
                        // the arrow icon only when it has sub-items, then the sub-menu container.
                        // So for an expandable item, button id + 1 is its arrow and button id + 2
                        // is its container, which is why the arrow must be created before the
                        // container.
                        LinearLayout subMenu = _overflowMenu.FindViewById<LinearLayout>(senderButton.Id + 2);
                        ImageView ivVerticalIcon = _overflowMenu.FindViewById<ImageView>(senderButton.Id + 1);
                        var valueTo = 0;

                        // A container with height 0 is collapsed, so the click expands it to 43 dp
                        // per sub-item. For example, 3 sub-items animate to 129 dp worth of
                        // pixels. Any other height collapses to 0. Containers start at their
                        // natural height, which matches the down arrow set when they were built.
                        if (subMenu.Height == 0)
                        {
                            valueTo = menuItem.SubMenuItems.Count() * (int)ImageHelper.DpToPx(43);
                            ivVerticalIcon.SetImageResource(Resource.Drawable.ic_arrow_down_white);
                        }
                        else
                        {
                            valueTo = 0;
                            ivVerticalIcon.SetImageResource(Resource.Drawable.ic_arrow_right_white);
                        }

                        // The animation starts from the current height, so a click during an
                        // animation reverses from wherever it is. Each frame writes the value back
                        // into the layout height, and reassigning the params makes the layout
                        // update.
                        var animator = ValueAnimator.OfInt(subMenu.Height, valueTo);
                        animator.SetDuration(500);

                        animator.Update += (s, ev) =>
                        {
                            var subMenuLayoutParams = subMenu.LayoutParameters;
                            subMenuLayoutParams.Height = (int)animator.AnimatedValue;
                            subMenu.LayoutParameters = subMenuLayoutParams;
                        };
                        animator.Start();
                    }
                };

                menu.AddView(button);
                // The button's params exist only after AddView. The width leaves 100 raw pixels on
                // the right for the icon and arrow.
                RelativeLayout.LayoutParams param = (RelativeLayout.LayoutParams)button.LayoutParameters;
                param.AddRule(LayoutRules.AlignParentTop);
                param.Height = (int)ImageHelper.DpToPx(40);
                param.Width = width - 100;

                button.LayoutParameters = param;

                var icon = new ImageView(Context);

                // Finds the icon among the app's drawables by its name; GetIdentifier returns 0
                // when no drawable has that name, and the icon then has no image.
                int idRes = Resources.GetIdentifier(menuItem.IconName, "drawable", Context.PackageName);
                icon.SetBackgroundResource(idRes);
                menu.AddView(icon);

                RelativeLayout.LayoutParams iconParam = (RelativeLayout.LayoutParams)icon.LayoutParameters;
                iconParam.Width = (int)ImageHelper.DpToPx(20);
                iconParam.Height = (int)ImageHelper.DpToPx(20);
                iconParam.AddRule(LayoutRules.AlignParentRight);
                iconParam.AddRule(LayoutRules.CenterVertical);
                // The icon's right margin is 20 raw pixels.
                iconParam.RightMargin = 20;
                icon.LayoutParameters = iconParam;

                // Only expandable items get the arrow, and their buttons are set in bold to mark
                // them.
                if (menuItem.SubMenuItems.Count() > 0)
                {
                    var submenuVerticalIcon = new ImageView(Context)
                    {
                        Id = nextViewId++
                    };

                    submenuVerticalIcon.SetImageResource(Resource.Drawable.ic_arrow_down_white);

                    menu.AddView(submenuVerticalIcon);

                    RelativeLayout.LayoutParams verticalIconParam = (RelativeLayout.LayoutParams)submenuVerticalIcon.LayoutParameters;
                    verticalIconParam.Width = (int)ImageHelper.DpToPx(15);
                    verticalIconParam.Height = (int)ImageHelper.DpToPx(15);
                    verticalIconParam.AddRule(LayoutRules.AlignParentRight);
                    verticalIconParam.AddRule(LayoutRules.CenterVertical);
                    // The arrow is placed 40 dp from the right edge so it sits left of the item's
                    // icon.
                    verticalIconParam.RightMargin = (int)ImageHelper.DpToPx(40);
                    submenuVerticalIcon.LayoutParameters = verticalIconParam;

                    button.SetTypeface(null, TypefaceStyle.Bold);
                }


                // A 1 dp line pinned to the row's bottom separates this row from the next.
                View verticalSeparator = new View(Context)
                {
                    LayoutParameters = new ViewGroup.LayoutParams(width, (int)ImageHelper.DpToPx(1))
                };
                verticalSeparator.SetBackgroundColor(Colors.SubMenuBackground);
                menu.AddView(verticalSeparator);

                RelativeLayout.LayoutParams verticalSeparatorParam = (RelativeLayout.LayoutParams)verticalSeparator.LayoutParameters;
                verticalSeparatorParam.AddRule(LayoutRules.AlignParentBottom);
                verticalSeparator.LayoutParameters = verticalSeparatorParam;

                outsideLayout.AddView(menu);

                // The container takes an id for every item, even when it has no sub-items and is
                // never added, so each item keeps its button and container ids together.
                LinearLayout subMenuContainer = new AWidget.LinearLayout(Context)
                {
                    Orientation = Orientation.Vertical,
                    Id = nextViewId++
                };

                subMenuContainer.SetBackgroundColor(Colors.SubMenuBackground);
                foreach (var item in menuItem.SubMenuItems)
                {
                    var subButton = new Button(Context)
                    {
                        Text = item.Title,
                    };

                    if (global::Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                    {
                        subButton.StateListAnimator = null;
                    }

                    subButton.SetBackgroundColor(Colors.SubMenuBackground);
                    subButton.SetTextColor(Color.White);
                    subButton.Gravity = GravityFlags.Left | GravityFlags.CenterVertical;
                    subButton.SetAllCaps(false);

                    // A sub-item with no target does nothing on click and leaves the menu open.
                    subButton.Click += (sender, e) =>
                    {
                        if (item.NavigateTo != null)
                        {
                            _navigationFragment.CloseOverFlowMenu();
                            item.ItemSelectedCommand.Execute();

                        }
                    };

                    subMenuContainer.AddView(subButton);

                    LinearLayout.LayoutParams subMenuParams = (LinearLayout.LayoutParams)subButton.LayoutParameters;
                    subMenuParams.Height = (int)ImageHelper.DpToPx(40);
                    // Sub-buttons are indented by 50 raw pixels, and their width shrinks by the
                    // same amount so they stay within the menu.
                    subMenuParams.Width = width - 50;
                    subMenuParams.LeftMargin = 50;

                    subButton.LayoutParameters = subMenuParams;

                    // A separator goes between sub-items only, so none follows the last one.
                    if (!menuItem.SubMenuItems.Last().Equals(item))
                    {
                        View separator = new View(Context)
                        {
                            LayoutParameters = new ViewGroup.LayoutParams(width - 50, (int)ImageHelper.DpToPx(1))
                        };
                        separator.SetBackgroundColor(Colors.MenuBackground);
                        subMenuContainer.AddView(separator);

                        LinearLayout.LayoutParams separatorParams = (LinearLayout.LayoutParams)separator.LayoutParameters;
                        separatorParams.LeftMargin = 50;
                    }
                }

                // Only expandable items add their container to the menu, which keeps empty
                // containers out of the layout.
                if (menuItem.SubMenuItems.Count() > 0)
                {
                    outsideLayout.AddView(subMenuContainer);
                }


            }


            _overflowMenu.AddView(outsideLayout);
        }

        /// <summary>
        /// Makes a 40 dp square avatar from the shared profile image data; tapping it opens
        /// settings and then closes the menu.
        /// </summary>
        private ImageView CreateAvatarView()
        {
            var avatarSize = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 40, Resources.DisplayMetrics);
            ImageView imageView = new ImageView(Context);
            LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(avatarSize, avatarSize);
            layoutParams.SetMargins((int)ImageHelper.DpToPx(6), (int)ImageHelper.DpToPx(3), (int)ImageHelper.DpToPx(5), 0);
            imageView.LayoutParameters = layoutParams;

            ImageHelper.SetProfileImageDrawable(imageView, ViewModel.SharedContext.ProfileImageData, Resources);
            imageView.Click += (sender, e) =>
            {
                ViewModel.NavigateToSettingsCommand.Execute();
                _navigationFragment.CloseOverFlowMenu();
            };
            return imageView;
        }

        /// <summary>
        /// Clearing the expanded flag on every dismissal, however it happens, keeps the navigation
        /// fragment's state in step with the dialog. A menu made again on restore has no
        /// navigation fragment to tell.
        /// </summary>
        public override void OnDismiss(IDialogInterface dialog)
        {
            if (_navigationFragment != null)
                _navigationFragment.IsMenuExpanded = false;
            base.OnDismiss(dialog);
        }
    }
}
