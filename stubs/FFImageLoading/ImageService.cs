// Stands in for FFImageLoading: the image service loading a compiled resource, a file or a URL into image views, with a memory cache that can be cleared.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using FFImageLoading.Cache;
using FFImageLoading.Work;

namespace FFImageLoading.Cache
{
    public enum CacheType { Memory, Disk, All, None }
}

namespace FFImageLoading.Work
{
    public class TaskParameter(string path)
    {
        string _loading, _error;
        CacheType? _cache;

        public TaskParameter LoadingPlaceholder(string path) { _loading = path; return this; }
        public TaskParameter ErrorPlaceholder(string path) { _error = path; return this; }
        public TaskParameter WithCache(CacheType cacheType) { _cache = cacheType; return this; }

        public void Into(ImageView view) => _ = IntoAsync(view);

        /// <summary>Shows the loading placeholder, then the image, or the error placeholder when it cannot be had (false); while isCurrent says no, the view is left alone.</summary>
        public async Task<bool> IntoAsync(ImageView view, Func<bool> isCurrent = null)
        {
            async Task<bool> Show(string p)
            {
                Action<ImageView> show;
                try
                {
                    show = await ImageService.Instance.LoadAsync(view, p, _cache);
                }
                catch (Exception)
                {
                    return false;
                }
                await ImageService.OnUiThread(() =>
                {
                    if (isCurrent == null || isCurrent()) show(view);
                });
                return true;
            }
            if (_loading != null) await Show(_loading);
            if (await Show(path)) return true;
            if (_error != null) await Show(_error);
            return false;
        }
    }
}

namespace FFImageLoading
{
    public class ImageService
    {
        readonly ConcurrentDictionary<string, Bitmap> _memory = new ConcurrentDictionary<string, Bitmap>();
        readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public static ImageService Instance { get; } = new ImageService();

        public TaskParameter LoadUrl(string url) => new TaskParameter(url);
        public TaskParameter LoadFile(string filepath) => new TaskParameter(filepath);
        public TaskParameter LoadCompiledResource(string resourceName) => new TaskParameter("res:" + resourceName);

        /// <summary>Loads "res:name" (a drawable), a http(s) URL or a file, and answers how to show it; fails when it cannot be had.</summary>
        public async Task<Action<ImageView>> LoadAsync(ImageView view, string path, CacheType? cacheType)
        {
            if (string.IsNullOrWhiteSpace(path)) throw new ArgumentException("no image path");
            if (path.StartsWith("res:"))
            {
                var id = view.Context.Resources.GetIdentifier(path.Substring(4), "drawable", view.Context.PackageName);
                return id != 0 ? v => v.SetImageResource(id) : throw new FileNotFoundException("no drawable " + path);
            }
            // This stub has no disk cache. Disk and None both mean a fresh read every time, and
            // All or no cache type uses memory only, whereas the library also keeps downloads on
            // disk.
            var useMemory = cacheType != CacheType.None && cacheType != CacheType.Disk;
            if (!useMemory || !_memory.TryGetValue(path, out var bitmap))
            {
                var bytes = path.StartsWith("http://") || path.StartsWith("https://") ? await _http.GetByteArrayAsync(path).ConfigureAwait(false)
                    : await File.ReadAllBytesAsync(path).ConfigureAwait(false);
                bitmap = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length) ?? throw new InvalidDataException("not an image: " + path);
                if (useMemory) _memory[path] = bitmap;
            }
            return v => v.SetImageBitmap(bitmap);
        }

        internal static Task OnUiThread(Action action)
        {
            if (Looper.MyLooper() == Looper.MainLooper)
            {
                action();
                return Task.CompletedTask;
            }
            var tcs = new TaskCompletionSource<bool>();
            new Handler(Looper.MainLooper).Post(() =>
            {
                action();
                tcs.SetResult(true);
            });
            return tcs.Task;
        }

        public Task InvalidateCacheAsync(CacheType cacheType)
        {
            // Only the memory cache exists here, so invalidating Disk does nothing and All clears
            // just memory.
            if (cacheType != CacheType.Disk) _memory.Clear();
            return Task.CompletedTask;
        }
    }
}
