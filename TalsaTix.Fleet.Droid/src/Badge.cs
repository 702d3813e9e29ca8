using System;
using System.Collections.Generic;
using Android.Content;
using Android.Net;
using TalsaTix.Fleet.Core.Helpers;
using TalsaTix.Fleet.Core.Helpers.Interfaces;
using MvvmCross;
using static Android.Provider.Settings;

namespace TalsaTix.Fleet.Droid
{
    /// <summary>
    /// Writes the badge count into the launcher's badge content provider; the count comes from the
    /// shared context, not from a parameter.
    /// </summary>
    public class Badge : BadgeBase
    {
        public Badge(Context context) : base(context)
        {
        }

        private static String INTENT_ACTION = "content://com.sec.badge/apps";

        private static String INTENT_EXTRA_BADGE_COUNT = "badgecount";
        private static String INTENT_EXTRA_PACKAGENAME = "package";
        private static String INTENT_EXTRA_ACTIVITY_NAME = "class";

        public override void executeBadge()
        {
            try
            {
                ContentResolver mContentResolver = _context.ContentResolver;
                Android.Net.Uri uri = Android.Net.Uri.Parse(INTENT_ACTION);
                ContentValues mContentValues = new ContentValues();
                mContentValues.Put(INTENT_EXTRA_PACKAGENAME, getContextPackageName());
                mContentValues.Put(INTENT_EXTRA_ACTIVITY_NAME, getEntryActivityName());
                mContentValues.Put(INTENT_EXTRA_BADGE_COUNT, Mvx.Resolve<ISharedContext>().NotificationCount);
                string where = "package=? AND class=?";
                string[] selectionArgs = new string[] { getContextPackageName(), getEntryActivityName() };
                // Update first so an existing row for this package and activity is reused; insert
                // only when no row matched, which avoids duplicate rows.
                int updatedRows = mContentResolver.Update(uri, mContentValues, where, selectionArgs);
                if (updatedRows == 0)
                {
                    mContentResolver.Insert(uri, mContentValues);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Launcher packages this badge writer applies to.
        /// </summary>
        public override List<String> getSupportLaunchers()
        {
            List<String> shortcuts = new List<String>();
            shortcuts.Add("com.sec.android.app.launcher");
            shortcuts.Add("com.sec.android.app.twlauncher");
            return shortcuts;
        }
    }
}
