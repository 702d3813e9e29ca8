/*
 * Shows a list of labelled actions as a popup menu anchored to the tapped view and runs the action
 * whose label is chosen. The dictionary is kept from ShowPopup until a click, and the click is
 * matched back to its action by the item title. Extending Java.Lang.Object lets this instance be
 * registered as the menu's Java click listener.
 */
using AndroidX.AppCompat.Widget;
using Android.Views;
using TalsaTix.Fleet.Utilities.Platform.UserInteraction;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Platforms.Android;
using Java.Lang;

namespace TalsaTix.Fleet.Droid.Platform.UserInteraction
{
    public class DropDown : Java.Lang.Object, IDropDown, PopupMenu.IOnMenuItemClickListener
    {
        private Dictionary<string, Action> _list;

        public void ShowPopup(Dictionary<string, Action> list, object sender = null)
        {
            // Nothing is shown when the sender isn't an Android View, since the popup needs a view
            // to anchor to.
            if (sender is View view)
            {
                _list = list;

                var currentActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

                PopupMenu popup = new PopupMenu(currentActivity, view)
                {
                    Gravity = (int) GravityFlags.End
                };

                for (int i = 0; i < list.Count; i++)
                {
                    // Each item's id and order equal its index in the dictionary's key order, and
                    // its title is the key.
                    popup.Menu.Add(0, i, i, list.Keys.ElementAt(i));
                }

                popup.SetOnMenuItemClickListener(this);

                popup.Show();
            }
        }

        public bool OnMenuItemClick(IMenuItem item)
        {
            // Menu titles equal the dictionary keys, so the title text finds the action; an
            // unknown title returns false so the click goes unhandled.
            if (_list.ContainsKey(item.TitleFormatted.ToString()))
            {
                _list[item.TitleFormatted.ToString()]();
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
