/*
 * Picks one of three launcher badge protocols from the device manufacturer and delivers the given
 * count through it. BadgeIntent maps Build.Manufacturer to a case number, then either sends vendor
 * broadcasts (Sony, HTC) or writes a row into a badge content provider (Samsung). The row is keyed
 * by ContextPackageName and ActivityName. The Context passed to the constructor is the only state;
 * it supplies the broadcasts, the content resolver and the package lookups. Errors inside a branch
 * are logged under the "CHECK" tag rather than rethrown, so a launcher that rejects the update
 * does not stop the caller.
 */
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;

namespace TalsaTix.Fleet.Droid
{
    /// <summary>
    /// Chooses a badge update mechanism from the device manufacturer; other manufacturers get no
    /// badge update.
    /// </summary>
    public class BadgeService
    {
        private Context _context;

        public BadgeService(Context context)
        {
            _context = context;
        }

        protected string ActivityName
        {
            get
            {
                // Throws if the package has no launch intent, since Component is read from a null
                // result.
                ComponentName componentName = _context.PackageManager.GetLaunchIntentForPackage(_context.PackageName).Component;
                // ClassName is the fully qualified name of the app's launch activity, which the
                // Samsung provider row uses as its class column.
                return componentName.ClassName;
            }
        }

        /// <summary>
        /// Used both as a column value and as a selection argument, so the update and the later
        /// insert address the same package.
        /// </summary>
        protected string ContextPackageName => _context.PackageName;

        public void BadgeIntent(int badgeCount)
        {
            // Matching is case-insensitive and by substring, so the first matching brand in the
            // order sony, htc, samsung wins.
            String manufacturer = Build.Manufacturer;
            // -1 matches no case in the switch, so unknown manufacturers fall through without
            // doing anything.
            int launcherType = -1;
            // A null manufacturer returns at once, before any ToLower call could run on it.
            if (manufacturer == null)
            {
                return;
            }
            else if (manufacturer.ToLower().Contains("sony"))
            {
                launcherType = 0;
            }
            else if (manufacturer.ToLower().Contains("htc"))
            {
                launcherType = 1;
            }
            else if (manufacturer.ToLower().Contains("samsung"))
            {
                launcherType = 2;
            }
            switch (launcherType)
            {
                // Sony takes a single broadcast in which SHOW_MESSAGE is true and the count is
                // carried as the message extra.
                case 0:
                    {
                        try
                        {
                            Intent intent = new Intent("com.sonyericsson.home.action.UPDATE_BADGE");
                            // Activity and package names here are fixed strings, not this app's
                            // own names.
                            intent.PutExtra("com.sonyericsson.home.intent.extra.badge.ACTIVITY_NAME", "com.example.notificationbadgesample.MainActivity");
                            intent.PutExtra("com.sonyericsson.home.intent.extra.badge.SHOW_MESSAGE", true);
                            intent.PutExtra("com.sonyericsson.home.intent.extra.badge.MESSAGE", badgeCount);
                            intent.PutExtra("com.sonyericsson.home.intent.extra.badge.PACKAGE_NAME", "com.example.notificationbadgesample");
                            _context.SendBroadcast(intent);
                        }
                        catch (Exception e)
                        {
                            Log.Error("CHECK", "Sony : " + e.Message);
                        }
                        break;
                    }
                case 1:
                    {
                        try
                        {
                            // HTC receives two broadcasts in turn: UPDATE_SHORTCUT keyed by
                            // package name, then SET_NOTIFICATION keyed by a component.
                            Intent countIntent = new Intent("com.htc.launcher.action.UPDATE_SHORTCUT");
                            countIntent.PutExtra("packagename", "com.example.notificationbadgesample");
                            countIntent.PutExtra("count", badgeCount);
                            _context.SendBroadcast(countIntent);

                            Intent intentNotification = new Intent("com.htc.launcher.action.SET_NOTIFICATION");
                            ComponentName localComponentName = new ComponentName(_context,
                            "com.example.notificationbadgesample.MainActivity");
                            // FlattenToShortString yields "package/class", shortening the class to
                            // ".Name" only when it begins with the context's package name.
                            intentNotification.PutExtra("com.htc.launcher.extra.COMPONENT", localComponentName.FlattenToShortString());
                            // The count sent here is the constant 10, not badgeCount.
                            intentNotification.PutExtra("com.htc.launcher.extra.COUNT", 10);
                            _context.SendBroadcast(intentNotification);
                        }
                        catch (Exception e)
                        {
                            Log.Error("CHECK", "HTC : " + e.Message);
                        }
                        break;
                    }

                // Same update-then-insert sequence as Badge.executeBadge, but with the count
                // passed in.
                case 2:
                    {
                        try
                        {
                            ContentResolver localContentResolver = _context.ContentResolver;
                            Android.Net.Uri localUri = Android.Net.Uri.Parse("content://com.sec.badge/apps");
                            ContentValues localContentValues = new ContentValues();

                            // The three columns package, class and badgecount form the row;
                            // package and class also act as its key in the selection below.
                            localContentValues.Put("package", ContextPackageName);
                            localContentValues.Put("class", ActivityName);
                            localContentValues.Put("badgecount", badgeCount);

                            string selection = "package=? AND class=?";
                            // ActivityName is evaluated again here; each read queries the package
                            // manager.
                            string[] selectionArgs = new string[] { ContextPackageName, ActivityName };
                            // Update returns how many rows matched; zero means the provider has no
                            // row yet for this package and activity. For example, the first badge
                            // of 3 inserts a row, and a later badge of 5 updates that same row.
                            int updateResult = localContentResolver.Update(localUri, localContentValues, selection, selectionArgs);

                            if (updateResult == 0)
                            {
                                localContentResolver.Insert(localUri, localContentValues);
                            }
                        }
                        catch (ArgumentException e)
                        {
                            // ArgumentException is caught ahead of the general handler so it is
                            // logged under its own label; any other exception reaches the next
                            // catch.
                            Log.Error("CHECK", "Samsung1F : " + e.Message);
                        }
                        catch (Exception e)
                        {
                            Log.Error("CHECK", "Samsung : " + e.Message);
                        }
                        // A failed Samsung write is only logged; no other case is tried
                        // afterwards.
                        break;
                    }
            }
        }
    }
}
