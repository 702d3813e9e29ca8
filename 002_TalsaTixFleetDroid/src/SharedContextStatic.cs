namespace TalsaTix.Fleet.Droid
{
    /// <summary>
    /// Process-wide state that must outlive the IoC container: the push notification that opened or
    /// reached the app.
    /// </summary>
    public static class SharedContextStatic
    {
        private static bool _navigateToNotifications;

        /// <summary>
        /// The args of the last push notification received while the app was in the foreground, or
        /// that the app was launched with.
        /// </summary>
        public static string SerializedNotification { get; set; }

        /// <summary>
        /// True once after the app was opened from a notification: reading it clears it, so the
        /// navigation happens a single time.
        /// </summary>
        public static bool NavigateToNotifications
        {
            get
            {
                var value = _navigateToNotifications;
                _navigateToNotifications = false;
                return value;
            }
            set => _navigateToNotifications = value;
        }
    }
}
