/*
 * Supplies Akavache's LocalMachine blob cache as the platform cache store behind IFileHelper.
 */
using Akavache;

using AndroidX.Core.Content;

using TalsaTix.Fleet.Utilities.Platform.Files;

namespace TalsaTix.Fleet.Droid.Platform.Files
{
    public class FileHelper : IFileHelper
    {
        public IBlobCache FetchBlobCache()
        {
            return BlobCache.LocalMachine;
        }
    }
}
