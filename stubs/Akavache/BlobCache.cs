// Stands in for Akavache: BlobCache.LocalMachine as an in-memory store with expiry and the object mix-ins; results can be awaited.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Akavache
{
    public struct Unit
    {
    }

    /// <summary>An operation as a one-value observable.</summary>
    public sealed class CacheResult<T>(Func<T> operation) : IObservable<T>, IDisposable
    {
        internal Task<T> Task { get; } = System.Threading.Tasks.Task.Run(operation);

        public IDisposable Subscribe(IObserver<T> observer)
        {
            Task.ContinueWith(t =>
            {
                if (t.IsFaulted) observer.OnError(t.Exception.InnerException);
                else
                {
                    observer.OnNext(t.Result);
                    observer.OnCompleted();
                }
            });
            return this;
        }

        public void Dispose() { }
    }

    public static class ObservableAwaiting
    {
        public static TaskAwaiter<T> GetAwaiter<T>(this IObservable<T> source) => ((CacheResult<T>)source).Task.GetAwaiter();
    }

    public interface IBlobCache
    {
        IObservable<Unit> InvalidateAll();
    }

    /// <summary>Objects held in memory by key, each with an optional expiry; a missing key fails with KeyNotFoundException.</summary>
    public class InMemoryBlobCache : IBlobCache
    {
        readonly Dictionary<string, (object Value, DateTimeOffset? ExpiresAt)> _entries = new Dictionary<string, (object, DateTimeOffset?)>();

        /// <summary>
        /// Stores the object itself rather than a serialized copy, unlike Akavache, which
        /// serializes on insert. Changes made to the object after inserting it therefore show up in
        /// later reads.
        /// </summary>
        internal IObservable<Unit> Put(string key, object value, DateTimeOffset? expiration) => new CacheResult<Unit>(() =>
        {
            lock (_entries) _entries[key] = (value, expiration);
            return default;
        });

        internal IObservable<T> Take<T>(string key) => new CacheResult<T>(() =>
        {
            lock (_entries)
            {
                if (_entries.TryGetValue(key, out var e) && (e.ExpiresAt == null || e.ExpiresAt > DateTimeOffset.Now)) return (T)e.Value;
                _entries.Remove(key);
                throw new KeyNotFoundException($"The given key '{key}' was not present in the cache.");
            }
        });

        internal IObservable<Unit> Remove(string key) => new CacheResult<Unit>(() =>
        {
            lock (_entries) _entries.Remove(key);
            return default;
        });

        public IObservable<Unit> InvalidateAll() => new CacheResult<Unit>(() =>
        {
            lock (_entries) _entries.Clear();
            return default;
        });
    }

    public static class BlobCache
    {
        /// <summary>
        /// Lives only in memory, so entries are lost when the process ends, unlike Akavache's
        /// LocalMachine, which keeps them on disk.
        /// </summary>
        public static IBlobCache LocalMachine { get; } = new InMemoryBlobCache();
    }

    public static class JsonSerializationMixin
    {
        public static IObservable<Unit> InsertObject<T>(this IBlobCache cache, string key, T value, DateTimeOffset? absoluteExpiration = null) =>
            ((InMemoryBlobCache)cache).Put(key, value, absoluteExpiration);

        public static IObservable<T> GetObject<T>(this IBlobCache cache, string key) => ((InMemoryBlobCache)cache).Take<T>(key);

        public static IObservable<Unit> InvalidateObject<T>(this IBlobCache cache, string key) => ((InMemoryBlobCache)cache).Remove(key);
    }
}
