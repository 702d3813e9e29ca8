// Stands in for MvvmCross.Binding: the source side of a binding, a property path ("A.B", "Errors[\"Name\"]", "Items[0]") followed through change notifications.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;

namespace MvvmCross.Binding.Bindings.Source
{
    public sealed class MvxSourcePath : IDisposable
    {
        // A step is a property name, or an indexer key (Name null).
        readonly List<(string Name, string Key)> _steps = new List<(string, string)>();
        readonly List<Action> _unsubscribe = new List<Action>();
        object _source;

        public MvxSourcePath(string path)
        {
            foreach (Match m in Regex.Matches(path ?? "", @"\[\s*[""']?([^\]""']*)[""']?\s*\]|([^.\[\s]+)"))
                _steps.Add(m.Groups[2].Success ? (m.Groups[2].Value, null) : (null, m.Groups[1].Value));
        }

        public event EventHandler Changed;

        public object Source
        {
            get => _source;
            set { _source = value; Resubscribe(); }
        }

        // Each object along the path is watched: a change at any level re-reads the path.
        void Resubscribe()
        {
            foreach (var u in _unsubscribe) u();
            _unsubscribe.Clear();
            var current = _source;
            foreach (var step in _steps)
            {
                if (current is INotifyPropertyChanged npc)
                {
                    var name = step.Name ?? "Item[]";
                    PropertyChangedEventHandler h = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name || e.PropertyName == "Item[" + step.Key + "]")
                            OnChanged();
                    };
                    npc.PropertyChanged += h;
                    _unsubscribe.Add(() => npc.PropertyChanged -= h);
                }
                if (step.Name == null && current is INotifyCollectionChanged ncc)
                {
                    NotifyCollectionChangedEventHandler h = (s, e) => OnChanged();
                    ncc.CollectionChanged += h;
                    _unsubscribe.Add(() => ncc.CollectionChanged -= h);
                }
                if (!TryRead(current, step, out current) || current == null)
                    break;
            }
        }

        void OnChanged()
        {
            Resubscribe();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        static object KeyFor(object dictionary, string key)
        {
            var args = dictionary.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>))?.GetGenericArguments();
            return args == null ? key : MvxCoerce.To(args[0], key);
        }

        static object[] IndexFor(System.Reflection.PropertyInfo indexer, string key) => new[] { MvxCoerce.To(indexer.GetIndexParameters()[0].ParameterType, key) };

        static bool TryRead(object obj, (string Name, string Key) step, out object value)
        {
            value = null;
            try
            {
                if (obj == null)
                    return false;
                if (step.Name != null)
                {
                    var p = MvxReflection.FindProperty(obj.GetType(), step.Name);
                    value = p?.CanRead == true ? p.GetValue(obj) : null;
                    return p?.CanRead == true;
                }
                if (obj is IDictionary dict)
                {
                    var key = KeyFor(obj, step.Key);
                    value = dict.Contains(key) ? dict[key] : null;
                    return true;
                }
                if (obj is IList list && int.TryParse(step.Key, out var index))
                {
                    value = index >= 0 && index < list.Count ? list[index] : null;
                    return index >= 0 && index < list.Count;
                }
                var indexer = MvxReflection.FindIndexer(obj.GetType());
                value = indexer?.GetValue(obj, IndexFor(indexer, step.Key));
                return indexer != null;
            }
            catch (Exception e) when (e is KeyNotFoundException || e.InnerException is KeyNotFoundException || e.InnerException is ArgumentOutOfRangeException)
            {
                return false;
            }
        }

        public bool TryGetValue(out object value)
        {
            value = _source;
            foreach (var step in _steps)
                if (!TryRead(value, step, out value))
                    return false;
            return true;
        }

        object Parent()
        {
            var current = _source;
            for (var i = 0; i < _steps.Count - 1; i++)
                if (!TryRead(current, _steps[i], out current))
                    return null;
            return current;
        }

        // The type of the last step, for converting values written back.
        public Type ValueType
        {
            get
            {
                var parent = Parent();
                if (parent == null || _steps.Count == 0)
                    return _source?.GetType();
                var last = _steps[_steps.Count - 1];
                return (last.Name == null ? MvxReflection.FindIndexer(parent.GetType()) : MvxReflection.FindProperty(parent.GetType(), last.Name))?.PropertyType;
            }
        }

        public bool TrySetValue(object value)
        {
            var parent = Parent();
            if (parent == null || _steps.Count == 0)
                return false;
            var last = _steps[_steps.Count - 1];
            var property = last.Name == null ? MvxReflection.FindIndexer(parent.GetType()) : MvxReflection.FindProperty(parent.GetType(), last.Name);
            if (last.Name == null && parent is IDictionary dict)
                dict[KeyFor(parent, last.Key)] = value;
            else if (last.Name == null && parent is IList list && int.TryParse(last.Key, out var index))
                list[index] = value;
            else if (property?.CanWrite == true)
                property.SetValue(parent, MvxCoerce.To(property.PropertyType, value), last.Name == null ? IndexFor(property, last.Key) : null);
            else
                return false;
            return true;
        }

        public void Dispose()
        {
            foreach (var u in _unsubscribe) u();
            _unsubscribe.Clear();
            _source = null;
        }

        // "vm => vm.A.B[\"k\"]" becomes "A.B[k]"; "vm => vm" becomes "".
        public static string FromExpression(LambdaExpression expression) => PathOf(expression.Body);

        static string PathOf(Expression e)
        {
            switch (e)
            {
                case ParameterExpression _:
                    return string.Empty;
                case UnaryExpression u when u.NodeType == ExpressionType.Convert:
                    return PathOf(u.Operand);
                case MemberExpression m:
                    var left = m.Expression == null ? "" : PathOf(m.Expression);
                    return left.Length == 0 ? m.Member.Name : left + "." + m.Member.Name;
                case MethodCallExpression c when c.Method.Name == "get_Item" && c.Arguments.Count == 1:
                    return PathOf(c.Object) + "[" + Expression.Lambda(c.Arguments[0]).Compile().DynamicInvoke() + "]";
                case BinaryExpression b when b.NodeType == ExpressionType.ArrayIndex:
                    return PathOf(b.Left) + "[" + Expression.Lambda(b.Right).Compile().DynamicInvoke() + "]";
                default:
                    throw new ArgumentException("Unsupported binding expression: " + e);
            }
        }
    }
}
