// Stands in for MvvmCross.Binding.BindingContext: the binding context (data context, delayed binds, bindings by target and clear key) and its owner contract.
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Binding.Bindings;

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxDataConsumer
    {
        object DataContext { get; set; }
    }

    public interface IMvxBindingContext : IMvxDataConsumer
    {
        event EventHandler DataContextChanged;
        void DelayBind(Action action);
        void RegisterBinding(object target, IMvxUpdateableBinding binding);
        void RegisterBindingsWithClearKey(object clearKey, IEnumerable<KeyValuePair<object, IMvxUpdateableBinding>> bindings);
        void ClearBindings(object clearKey);
        void ClearAllBindings();
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    public class MvxBindingContext : IMvxBindingContext
    {
        readonly List<(object Key, IMvxUpdateableBinding Binding)> _bindings = new List<(object, IMvxUpdateableBinding)>();
        readonly List<Action> _delayed = new List<Action>();
        object _dataContext;

        public MvxBindingContext() { }
        public MvxBindingContext(object dataContext) { _dataContext = dataContext; }

        public event EventHandler DataContextChanged;

        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                OnDataContextChange();
                DataContextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected virtual void OnDataContextChange()
        {
            if (_dataContext != null && _delayed.Count > 0)
            {
                var actions = _delayed.ToList();
                _delayed.Clear();
                foreach (var a in actions) a();
            }
            foreach (var b in _bindings.ToList())
                b.Binding.DataContext = _dataContext;
        }

        // Runs now when a data context is set, else when the first one arrives.
        public virtual void DelayBind(Action action)
        {
            if (_dataContext != null)
                action();
            else
                _delayed.Add(action);
        }

        public virtual void RegisterBinding(object target, IMvxUpdateableBinding binding) => _bindings.Add((target, binding));

        public virtual void RegisterBindingsWithClearKey(object clearKey, IEnumerable<KeyValuePair<object, IMvxUpdateableBinding>> bindings)
        {
            foreach (var b in bindings)
                _bindings.Add((clearKey, b.Value));
        }

        public virtual void ClearBindings(object clearKey)
        {
            foreach (var b in _bindings.Where(b => Equals(b.Key, clearKey)).ToList())
            {
                _bindings.Remove(b);
                b.Binding.Dispose();
            }
        }

        public virtual void ClearAllBindings()
        {
            foreach (var b in _bindings) b.Binding.Dispose();
            _bindings.Clear();
            _delayed.Clear();
        }
    }
}
