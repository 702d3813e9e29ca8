// Stands in for MvvmCross.Commands: synchronous and asynchronous commands with CanExecute and RaiseCanExecuteChanged.
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Base;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        void RaiseCanExecuteChanged();
        void Execute();
        bool CanExecute();
    }

    public interface IMvxCommand<T> : IMvxCommand
    {
        void Execute(T parameter);
        bool CanExecute(T parameter);
    }

    public interface IMvxAsyncCommand : IMvxCommand
    {
        Task ExecuteAsync(object parameter = null);
        void Cancel();
        bool IsRunning { get; }
    }

    public interface IMvxAsyncCommand<T> : IMvxCommand<T>
    {
        Task ExecuteAsync(T parameter);
        void Cancel();
    }

    // Both kinds: a parameter is converted to the command's type (null, direct, enum or primitive conversion).
    public abstract class MvxCommandBase<T> : MvxMainThreadDispatchingObject
    {
        readonly Func<T, bool> _canExecute;
        protected MvxCommandBase(Func<T, bool> canExecute) { _canExecute = canExecute; }

        public event EventHandler CanExecuteChanged;
        public void RaiseCanExecuteChanged() => InvokeOnMainThread(() => CanExecuteChanged?.Invoke(this, EventArgs.Empty));
        public virtual bool CanExecute(object parameter) => _canExecute == null || _canExecute(Cast(parameter));
        public bool CanExecute() => CanExecute(null);
        public abstract void Execute(object parameter);
        public void Execute() => Execute(null);

        protected static T Cast(object parameter)
        {
            if (parameter is T || parameter == null)
                return parameter is T t ? t : default;
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return target == typeof(object) ? (T)parameter : target.IsEnum ? (T)Enum.Parse(target, parameter.ToString()) : (T)Convert.ChangeType(parameter, target);
        }
    }

    public class MvxCommand : MvxCommandBase<object>, IMvxCommand
    {
        readonly Action _execute;
        public MvxCommand(Action execute, Func<bool> canExecute = null) : base(canExecute == null ? null : _ => canExecute()) { _execute = execute; }
        public override void Execute(object parameter) { if (CanExecute(parameter)) _execute?.Invoke(); }
    }

    public class MvxCommand<T> : MvxCommandBase<T>, IMvxCommand<T>
    {
        readonly Action<T> _execute;
        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null) : base(canExecute) { _execute = execute; }
        public override void Execute(object parameter) { if (CanExecute(parameter)) _execute?.Invoke(Cast(parameter)); }
        public bool CanExecute(T parameter) => CanExecute((object)parameter);
        public void Execute(T parameter) => Execute((object)parameter);
    }

    // Execute starts the work (tracked as pending view-model work); while it runs the command cannot run again unless concurrent runs are allowed.
    public abstract class MvxAsyncCommandBase<T> : MvxCommandBase<T>
    {
        readonly Func<T, CancellationToken, Task> _execute;
        readonly bool _allowConcurrent;
        CancellationTokenSource _cts;
        int _running;

        protected MvxAsyncCommandBase(Func<T, CancellationToken, Task> execute, Func<T, bool> canExecute, bool allowConcurrentExecutions) : base(canExecute)
        {
            _execute = execute;
            _allowConcurrent = allowConcurrentExecutions;
        }

        public bool IsRunning => _running > 0;
        public void Cancel() => _cts?.Cancel();
        public override bool CanExecute(object parameter) => (_allowConcurrent || !IsRunning) && base.CanExecute(parameter);
        public override void Execute(object parameter) => MvxWork.Forget(ExecuteAsync(parameter));

        public async Task ExecuteAsync(object parameter = null)
        {
            if (!CanExecute(parameter))
                return;
            Interlocked.Increment(ref _running);
            _cts = new CancellationTokenSource();
            RaiseCanExecuteChanged();
            try { await _execute(Cast(parameter), _cts.Token); }
            catch (OperationCanceledException) { }
            finally
            {
                Interlocked.Decrement(ref _running);
                RaiseCanExecuteChanged();
            }
        }
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommandBase<T>, IMvxAsyncCommand<T>
    {
        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base((p, _) => execute(p), canExecute, allowConcurrentExecutions) { }

        public MvxAsyncCommand(Func<T, CancellationToken, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(execute, canExecute, allowConcurrentExecutions) { }

        public bool CanExecute(T parameter) => CanExecute((object)parameter);
        public void Execute(T parameter) => Execute((object)parameter);
        public Task ExecuteAsync(T parameter) => ExecuteAsync((object)parameter);
    }

    public class MvxAsyncCommand : MvxAsyncCommandBase<object>, IMvxAsyncCommand
    {
        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base((_, __) => execute(), canExecute == null ? null : _ => canExecute(), allowConcurrentExecutions) { }

        public MvxAsyncCommand(Func<CancellationToken, Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base((_, token) => execute(token), canExecute == null ? null : _ => canExecute(), allowConcurrentExecutions) { }
    }
}
