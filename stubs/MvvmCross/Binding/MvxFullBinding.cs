// Stands in for MvvmCross.Binding: a binding description and the full binding moving values between a source path and a target, through converters.
using System;
using System.Globalization;
using MvvmCross.Binding.Bindings.Source;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;

namespace MvvmCross.Binding.Bindings
{
    public class MvxBindingDescription
    {
        public string TargetName { get; set; }
        public string SourcePath { get; set; }
        public IMvxValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object FallbackValue { get; set; }
        public MvxBindingMode Mode { get; set; }
        public override string ToString() => $"{TargetName} {SourcePath}";
    }

    public interface IMvxUpdateableBinding : IMvxBinding
    {
        object DataContext { get; set; }
    }

    public class MvxFullBinding : MvxBinding, IMvxUpdateableBinding
    {
        // Set by the platform setup; bindings made before then use a registry of property bindings only.
        public static IMvxTargetBindingFactoryRegistry TargetRegistry { get; set; } = new MvxTargetBindingFactoryRegistry();

        readonly MvxBindingDescription _description;
        readonly MvxSourcePath _source;
        readonly IMvxTargetBinding _target;
        readonly MvxBindingMode _mode;
        object _dataContext;
        bool _updatingTarget, _updatingSource;

        public MvxFullBinding(object target, MvxBindingDescription description)
        {
            _description = description;
            _source = new MvxSourcePath(description.SourcePath);
            if (target == null || !TargetRegistry.TryCreateBinding(target, description.TargetName, out _target))
            {
                Console.Error.WriteLine($"MvxBind: no target binding '{description.TargetName}' on {target?.GetType().Name ?? "null"}");
                return;
            }
            _mode = description.Mode == MvxBindingMode.Default ? _target.DefaultMode : description.Mode;
            if (_mode == MvxBindingMode.OneWay || _mode == MvxBindingMode.TwoWay)
                _source.Changed += (s, e) => UpdateTarget();
            if (_mode == MvxBindingMode.TwoWay || _mode == MvxBindingMode.OneWayToSource)
            {
                _target.SubscribeToEvents();
                _target.ValueChanged += (s, e) => UpdateSource(e.Value);
            }
        }

        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                if (_target == null)
                    return;
                _source.Source = value;
                if (_mode != MvxBindingMode.OneWayToSource)
                    UpdateTarget();
            }
        }

        void UpdateTarget()
        {
            if (_dataContext == null || _updatingSource)
                return;
            try
            {
                var value = _source.TryGetValue(out var v) ? v : MvxBindingConstant.UnsetValue;
                if (value != MvxBindingConstant.UnsetValue && _description.Converter != null)
                    value = _description.Converter.Convert(value, _target.TargetValueType, _description.ConverterParameter, CultureInfo.CurrentUICulture);
                if (value == MvxBindingConstant.DoNothing)
                    return;
                if (value == MvxBindingConstant.UnsetValue)
                    value = _description.FallbackValue;
                _updatingTarget = true;
                _target.SetValue(value);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"MvxBind: {_description} on {_target.GetType().Name} failed: {e.InnerException?.Message ?? e.Message}");
            }
            finally { _updatingTarget = false; }
        }

        void UpdateSource(object value)
        {
            if (_updatingTarget || _dataContext == null)
                return;
            try
            {
                if (_description.Converter != null)
                    value = _description.Converter.ConvertBack(value, _source.ValueType, _description.ConverterParameter, CultureInfo.CurrentUICulture);
                if (value == MvxBindingConstant.DoNothing || value == MvxBindingConstant.UnsetValue)
                    return;
                _updatingSource = true;
                _source.TrySetValue(value);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"MvxBind: writing back {_description} failed: {e.InnerException?.Message ?? e.Message}");
            }
            finally { _updatingSource = false; }
        }

        protected override void Dispose(bool isDisposing)
        {
            if (!isDisposing)
                return;
            _source.Dispose();
            _target?.Dispose();
        }
    }
}
