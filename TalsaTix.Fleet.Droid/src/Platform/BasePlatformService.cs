using MvvmCross;
using MvvmCross.Logging;

namespace TalsaTix.Fleet.Droid.Platform
{
    /// <summary>
    /// Base implementation for Services that have to be platform specific (directory differs from one platform to another)
    /// </summary>
    public abstract class BasePlatformService
    {
        private IMvxLog _log;
        private IMvxLogProvider _logProvider;

        /// <summary>
        /// The log is created lazily and tagged with the concrete subclass type. Assigning
        /// LogProvider after the first Log read does not replace the cached log.
        /// </summary>
        protected virtual IMvxLog Log => _log ?? (_log = LogProvider.GetLogFor(GetType()));

        /// <summary>
        /// Gets or sets log provider
        /// </summary>
        public virtual IMvxLogProvider LogProvider
        {
            // Resolved from the Mvx container on first read, unless a provider was assigned before
            // that.
            get => _logProvider ?? (_logProvider = Mvx.Resolve<IMvxLogProvider>());

            set => _logProvider = value;
        }
    }
}
