// Stands in for MvvmCross.Base: main-thread dispatching, value event args and the pending-work tracker the host waits on.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MvvmCross.Base
{
    public class MvxValueEventArgs<T> : EventArgs
    {
        public MvxValueEventArgs(T value) { Value = value; }
        public T Value { get; }
    }

    public interface IMvxMainThreadAsyncDispatcher
    {
        Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true);
        Task ExecuteOnMainThreadAsync(Func<Task> action, bool maskExceptions = true);
    }

    public class MvxMainThreadDispatcher : IMvxMainThreadAsyncDispatcher
    {
        public static MvxMainThreadDispatcher Instance { get; } = new MvxMainThreadDispatcher();

        // Set by the platform setup to post onto its UI queue; unset, actions run inline.
        public static Action<Action> Post { get; set; }
        public static Func<bool> IsOnMainThread { get; set; }

        public bool RequestMainThreadAction(Action action, bool maskExceptions = true)
        {
            if (Post == null || (IsOnMainThread?.Invoke() ?? false))
                action();
            else
                Post(action);
            return true;
        }

        public Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true)
            => ExecuteOnMainThreadAsync(() => { action(); return Task.CompletedTask; }, maskExceptions);

        public Task ExecuteOnMainThreadAsync(Func<Task> action, bool maskExceptions = true)
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            RequestMainThreadAction(async () =>
            {
                try { await action(); done.TrySetResult(true); }
                catch (Exception e) { done.TrySetException(e); }
            });
            return MvxWork.Track(done.Task);
        }
    }

    public abstract class MvxMainThreadDispatchingObject
    {
        protected IMvxMainThreadAsyncDispatcher AsyncDispatcher => MvxMainThreadDispatcher.Instance;
        protected void InvokeOnMainThread(Action action, bool maskExceptions = true) => MvxMainThreadDispatcher.Instance.RequestMainThreadAction(action, maskExceptions);
    }

    // Tasks started by view-model work (commands, navigation, initialisation); the host runs its queue until none is pending.
    public static class MvxWork
    {
        static readonly List<Task> _pending = new List<Task>();

        public static event Action<Exception> Unhandled;
        public static Task[] Pending { get { lock (_pending) return _pending.ToArray(); } }

        public static Task Track(Task task)
        {
            if (task == null || task.IsCompleted)
                return task;
            lock (_pending) _pending.Add(task);
            task.ContinueWith(t => { lock (_pending) _pending.Remove(t); }, TaskContinuationOptions.ExecuteSynchronously);
            return task;
        }

        // Runs a task without waiting for it, tracked, reporting its exception instead of losing it.
        public static async void Forget(Task task)
        {
            Track(task);
            try { await task; }
            catch (Exception e) when (Unhandled != null) { Unhandled(e); }
            catch (Exception e) { Console.Error.WriteLine(e); }
        }
    }
}
