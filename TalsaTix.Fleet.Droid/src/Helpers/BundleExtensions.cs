/*
 * Copies an Android Bundle into a Dictionary keyed by the bundle's keys, with each value taken
 * from Bundle.Get.
 */
using System.Collections.Generic;
using System.Linq;

using Android.OS;

namespace TalsaTix.Fleet.Droid.Helpers
{
    public static class BundleExtensions
    {
        public static Dictionary<string, object> ToDictionary(this Bundle bundle)
        {
            // Keys are unique within a bundle, so ToDictionary meets no duplicates.
            return bundle
                   .KeySet()
                   .ToDictionary<string, string, object>(key => key, bundle.Get);
        }

        public static void LogToConsole(this Bundle bundle)
        {
        }
    }
}
