/*
 * Abstract base for launcher badge implementations: subclasses list their supported launchers and
 * apply the badge, reading the app's package name and launcher activity from a Context shared by
 * all instances.
 */
using System.Collections.Generic;
using Android.Content;

namespace TalsaTix.Fleet.Droid
{
    public abstract class BadgeBase
    {
        private static string LOG_TAG = "BadgeImplementation";
        private static BadgeBase _badgeBase;
        protected static Context _context;

        /// <summary>
        /// The context goes into a static field, so each new instance replaces it for every other.
        /// </summary>
        public BadgeBase(Context context){
            _context = context;
        }

        public abstract void executeBadge();

        public abstract List<string> getSupportLaunchers();

        protected string getEntryActivityName() {
            var intent = _context.PackageManager.GetLaunchIntentForPackage(_context.PackageName);
            ComponentName component = intent.Component;
            return component.ClassName;
        }

        protected string getContextPackageName() {
            return _context.PackageName;
        }
    }
}
