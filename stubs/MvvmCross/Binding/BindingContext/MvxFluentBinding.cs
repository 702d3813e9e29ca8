// Stands in for MvvmCross.Binding.BindingContext: fluent binding sets (Bind(target).For(..).To(..).WithConversion(..).Apply()) and the owner extension methods.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using MvvmCross.Binding.Bindings;
using MvvmCross.Binding.Bindings.Source;
using MvvmCross.Converters;

namespace MvvmCross.Binding.BindingContext
{
    public class MvxFluentBindingDescription<TTarget, TSource> where TTarget : class
    {
        readonly IMvxBindingContextOwner _owner;
        readonly MvxBindingDescription _description = new MvxBindingDescription { SourcePath = string.Empty };
        object _clearKey;
        bool _applied;

        public MvxFluentBindingDescription(IMvxBindingContextOwner owner, TTarget target)
        {
            _owner = owner;
            Target = target;
        }

        public TTarget Target { get; }

        MvxFluentBindingDescription<TTarget, TSource> With(Action<MvxBindingDescription> change)
        {
            change(_description);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(string targetPropertyName) => With(d => d.TargetName = targetPropertyName);

        // For(v => v.BindClick()) names the target through an extension method returning its name.
        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetProperty)
            => With(d => d.TargetName = (targetProperty.Body is UnaryExpression u ? u.Operand : targetProperty.Body) is MethodCallExpression
                ? (string)targetProperty.Compile().DynamicInvoke(Target) : MvxSourcePath.FromExpression(targetProperty));

        public MvxFluentBindingDescription<TTarget, TSource> To(string sourcePropertyPath) => With(d => d.SourcePath = sourcePropertyPath ?? string.Empty);
        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourceProperty) => With(d => d.SourcePath = MvxSourcePath.FromExpression(sourceProperty));
        public MvxFluentBindingDescription<TTarget, TSource> To<TOther>(Expression<Func<TOther, object>> sourceProperty) => With(d => d.SourcePath = MvxSourcePath.FromExpression(sourceProperty));
        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(string converterName, object converterParameter = null)
            => WithConversion(MvxBindingExtensions.FindConverter(converterName), converterParameter);
        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(IMvxValueConverter converter, object converterParameter = null)
            => With(d => { d.Converter = converter; d.ConverterParameter = converterParameter; });
        public MvxFluentBindingDescription<TTarget, TSource> WithConversion<TConverter>(object converterParameter = null) where TConverter : IMvxValueConverter, new()
            => WithConversion(new TConverter(), converterParameter);
        public MvxFluentBindingDescription<TTarget, TSource> WithDictionaryConversion<TFrom, TTo>(IDictionary<TFrom, TTo> map, TTo fallback = default)
            => WithConversion(new MvxDictionaryValueConverter<TFrom, TTo>(map, fallback));
        public MvxFluentBindingDescription<TTarget, TSource> WithFallback(object fallback) => With(d => d.FallbackValue = fallback);
        public MvxFluentBindingDescription<TTarget, TSource> CommandParameter(object parameter) => WithConversion(new MvxCommandParameterValueConverter(), parameter);
        public MvxFluentBindingDescription<TTarget, TSource> WithClearBindingKey(object clearBindingKey) { _clearKey = clearBindingKey; return this; }
        public MvxFluentBindingDescription<TTarget, TSource> Mode(MvxBindingMode mode) => With(d => d.Mode = mode);
        public MvxFluentBindingDescription<TTarget, TSource> OneWay() => Mode(MvxBindingMode.OneWay);
        public MvxFluentBindingDescription<TTarget, TSource> TwoWay() => Mode(MvxBindingMode.TwoWay);
        public MvxFluentBindingDescription<TTarget, TSource> OneTime() => Mode(MvxBindingMode.OneTime);
        public MvxFluentBindingDescription<TTarget, TSource> OneWayToSource() => Mode(MvxBindingMode.OneWayToSource);

        // Applies once; a set applying again skips descriptions already applied on their own.
        public void Apply()
        {
            if (_applied)
                return;
            _applied = true;
            _description.TargetName ??= MvxBindingExtensions.DefaultTargetName(Target);
            _owner.AddBinding(Target, _description, _clearKey);
        }
    }

    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> where TOwningTarget : class, IMvxBindingContextOwner
    {
        readonly TOwningTarget _owner;
        readonly List<Action<object>> _items = new List<Action<object>>();

        public MvxFluentBindingDescriptionSet(TOwningTarget owner) { _owner = owner; }

        public MvxFluentBindingDescription<TOwningTarget, TSource> Bind() => Bind(_owner);

        public MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget) where TChildTarget : class
        {
            var description = new MvxFluentBindingDescription<TChildTarget, TSource>(_owner, childTarget);
            _items.Add(key => (key == null ? description : description.WithClearBindingKey(key)).Apply());
            return description;
        }

        public void Apply() => ApplyWithClearBindingKey(null);

        public void ApplyWithClearBindingKey(object clearBindingKey)
        {
            foreach (var item in _items.ToList())
                item(clearBindingKey);
        }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>(this TTarget target) where TTarget : class, IMvxBindingContextOwner
            => new MvxFluentBindingDescriptionSet<TTarget, TSource>(target);

        // The source type is named in To<TSource>(...).
        public static MvxFluentBindingDescription<TTarget, object> CreateBinding<TTarget>(this IMvxBindingContextOwner owner, TTarget target) where TTarget : class
            => new MvxFluentBindingDescription<TTarget, object>(owner, target);

        public static void CreateBindingContext(this IMvxBindingContextOwner owner, object dataContext = null) => owner.BindingContext = new MvxBindingContext(dataContext);
        public static void DelayBind(this IMvxBindingContextOwner owner, Action action) => owner.BindingContext.DelayBind(action);
        public static void ClearBindings(this IMvxBindingContextOwner owner, object clearKey) => owner.BindingContext?.ClearBindings(clearKey);
        public static void ClearAllBindings(this IMvxBindingContextOwner owner) => owner.BindingContext?.ClearAllBindings();

        public static void AddBinding(this IMvxBindingContextOwner owner, object target, MvxBindingDescription description, object clearKey = null)
        {
            var binding = new MvxFullBinding(target, description) { DataContext = owner.BindingContext.DataContext };
            if (clearKey == null)
                owner.BindingContext.RegisterBinding(target, binding);
            else
                owner.BindingContext.RegisterBindingsWithClearKey(clearKey, new[] { new KeyValuePair<object, IMvxUpdateableBinding>(target, binding) });
        }
    }

    public class MvxDictionaryValueConverter<TFrom, TTo> : MvxValueConverter<TFrom, TTo>
    {
        readonly IDictionary<TFrom, TTo> _map;
        readonly TTo _fallback;
        public MvxDictionaryValueConverter(IDictionary<TFrom, TTo> map, TTo fallback = default) { _map = map; _fallback = fallback; }
        protected override TTo Convert(TFrom value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => value != null && _map.TryGetValue(value, out var to) ? to : _fallback;
    }

    // Wraps a bound command so executing it passes the fixed CommandParameter.
    public class MvxCommandParameterValueConverter : MvxValueConverter<ICommand, ICommand>
    {
        protected override ICommand Convert(ICommand value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            => value == null ? null : new ParameterCommand(value, parameter);

        sealed class ParameterCommand : ICommand
        {
            readonly ICommand _inner;
            readonly object _parameter;
            public ParameterCommand(ICommand inner, object parameter) { _inner = inner; _parameter = parameter; }
            public event EventHandler CanExecuteChanged { add => _inner.CanExecuteChanged += value; remove => _inner.CanExecuteChanged -= value; }
            public bool CanExecute(object parameter) => _inner.CanExecute(_parameter);
            public void Execute(object parameter) => _inner.Execute(_parameter);
        }
    }
}
