// Stands in for MvvmCross.Binding: binding modes, target bindings (the view side of a binding) and the registry of named target bindings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Binding.Bindings.Target;

namespace MvvmCross.Binding
{
    public enum MvxBindingMode
    {
        Default,
        TwoWay,
        OneWay,
        OneTime,
        OneWayToSource
    }

    public interface IMvxBinding : IDisposable
    {
    }

    public abstract class MvxBinding : IMvxBinding
    {
        public void Dispose() => Dispose(true);
        protected virtual void Dispose(bool isDisposing) { }
    }
}

namespace MvvmCross.Binding.Bindings.Target
{
    public class MvxTargetChangedEventArgs : EventArgs
    {
        public MvxTargetChangedEventArgs(object value) { Value = value; }
        public object Value { get; }
    }

    public interface IMvxTargetBinding : IMvxBinding
    {
        Type TargetValueType { get; }
        MvxBindingMode DefaultMode { get; }
        void SetValue(object value);
        void SubscribeToEvents();
        event EventHandler<MvxTargetChangedEventArgs> ValueChanged;
    }

    // Sets the target (while it is alive) with the value made safe for its type; changes it reports go back to the source.
    public abstract class MvxConvertingTargetBinding : MvxBinding, IMvxTargetBinding
    {
        protected MvxConvertingTargetBinding(object target) { Target = target; }
        /// <summary>
        /// This stub keeps a strong reference to the target until Dispose. MvvmCross target
        /// bindings instead hold the target through a weak reference, so there the view can be
        /// collected while the binding lives.
        /// </summary>
        protected object Target { get; private set; }
        protected bool IsUpdatingTarget { get; private set; }
        public abstract Type TargetValueType { get; }
        public virtual MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;
        public event EventHandler<MvxTargetChangedEventArgs> ValueChanged;
        public virtual void SubscribeToEvents() { }

        public void SetValue(object value)
        {
            var target = Target;
            if (target == null)
                return;
            IsUpdatingTarget = true;
            try { SetValueImpl(target, MvxCoerce.To(TargetValueType, value)); }
            finally { IsUpdatingTarget = false; }
        }

        protected abstract void SetValueImpl(object target, object value);

        protected virtual void FireValueChanged(object newValue)
        {
            if (!IsUpdatingTarget)
                ValueChanged?.Invoke(this, new MvxTargetChangedEventArgs(newValue));
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
                Target = null;
        }
    }

    // A public property of the target; two-way when the target has a "<Name>Changed" event.
    public class MvxPropertyInfoTargetBinding : MvxConvertingTargetBinding
    {
        readonly PropertyInfo _property;
        EventInfo _changed;
        Delegate _handler;

        public MvxPropertyInfoTargetBinding(object target, PropertyInfo property) : base(target) { _property = property; }
        public override Type TargetValueType => _property.PropertyType;
        protected override void SetValueImpl(object target, object value) { if (_property.CanWrite) _property.SetValue(target, value); }

        public override void SubscribeToEvents()
        {
            _changed = Target.GetType().GetEvent(_property.Name + "Changed");
            var args = _changed?.EventHandlerType.GetMethod("Invoke").GetParameters();
            if (args?.Length != 2)
                return;
            var method = GetType().GetMethod(nameof(OnChanged), BindingFlags.NonPublic | BindingFlags.Instance).MakeGenericMethod(args[1].ParameterType);
            _handler = Delegate.CreateDelegate(_changed.EventHandlerType, this, method);
            _changed.AddEventHandler(Target, _handler);
        }

        void OnChanged<TArgs>(object sender, TArgs args) => FireValueChanged(_property.GetValue(sender));

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _handler != null && Target != null)
                _changed.RemoveEventHandler(Target, _handler);
            base.Dispose(isDisposing);
        }
    }
}

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    public interface IMvxPluginTargetBindingFactory
    {
        IEnumerable<(Type Type, string Name)> SupportedTypes { get; }
        IMvxTargetBinding CreateBinding(object target, string targetName);
    }

    public class MvxCustomBindingFactory<TTarget> : IMvxPluginTargetBindingFactory where TTarget : class
    {
        readonly string _name;
        readonly Func<TTarget, IMvxTargetBinding> _factory;

        public MvxCustomBindingFactory(string targetFakePropertyName, Func<TTarget, IMvxTargetBinding> targetBindingCreator)
        {
            _name = targetFakePropertyName;
            _factory = targetBindingCreator;
        }

        public IEnumerable<(Type Type, string Name)> SupportedTypes => new[] { (typeof(TTarget), _name) };
        public IMvxTargetBinding CreateBinding(object target, string targetName) => target is TTarget t ? _factory(t) : null;
    }

    public interface IMvxTargetBindingFactoryRegistry
    {
        void AddOrOverwrite(IMvxPluginTargetBindingFactory factory);
        bool TryCreateBinding(object target, string targetName, out IMvxTargetBinding binding);
    }

    public static class MvxTargetBindingFactoryRegistryExtensions
    {
        public static void RegisterCustomBindingFactory<TView>(this IMvxTargetBindingFactoryRegistry registry, string customName, Func<TView, IMvxTargetBinding> creator) where TView : class
            => registry.AddOrOverwrite(new MvxCustomBindingFactory<TView>(customName, creator));
    }

    // Finds a binding by (the target's type, a base type or interface; name); otherwise binds the target's public property of that name.
    public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
    {
        readonly Dictionary<(Type, string), IMvxPluginTargetBindingFactory> _factories = new Dictionary<(Type, string), IMvxPluginTargetBindingFactory>();

        public void AddOrOverwrite(IMvxPluginTargetBindingFactory factory)
        {
            foreach (var pair in factory.SupportedTypes)
                _factories[(pair.Type, pair.Name)] = factory;
        }

        public bool TryCreateBinding(object target, string targetName, out IMvxTargetBinding binding)
        {
            binding = null;
            if (target == null)
                return false;
            for (var type = target.GetType(); type != null && binding == null; type = type.BaseType)
                foreach (var candidate in type.GetInterfaces().Prepend(type))
                    if (binding == null && _factories.TryGetValue((candidate, targetName), out var factory))
                        binding = factory.CreateBinding(target, targetName);
            if (binding == null && MvxReflection.FindProperty(target.GetType(), targetName) is PropertyInfo property)
                binding = new MvxPropertyInfoTargetBinding(target, property);
            return binding != null;
        }
    }
}
