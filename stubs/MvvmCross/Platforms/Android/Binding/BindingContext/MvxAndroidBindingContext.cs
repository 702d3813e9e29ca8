// Stands in for MvvmCross.Platforms.Android.Binding.BindingContext: the Android binding context and BindingInflate, which binds each inflated view's MvxBind attribute.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Bindings;

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxLayoutInflaterHolder
    {
        LayoutInflater LayoutInflater { get; }
    }
}

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    public interface IMvxAndroidBindingContext : IMvxBindingContext, IMvxLayoutInflaterHolder
    {
        IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }
        View BindingInflate(int resourceId, ViewGroup viewGroup);
        View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot);
    }

    public class MvxSimpleLayoutInflaterHolder : IMvxLayoutInflaterHolder
    {
        public MvxSimpleLayoutInflaterHolder(LayoutInflater inflater) { LayoutInflater = inflater; }
        public LayoutInflater LayoutInflater { get; }
    }

    public class MvxAndroidBindingContext : MvxBindingContext, IMvxAndroidBindingContext
    {
        // The context whose inflation is running: Mvx views made during it (lists, item views) take it as their parent context.
        [ThreadStatic] static Stack<IMvxAndroidBindingContext> _inflating;
        public static IMvxAndroidBindingContext Current => _inflating != null && _inflating.Count > 0 ? _inflating.Peek() : null;

        readonly Context _droidContext;

        public MvxAndroidBindingContext(Context droidContext, IMvxLayoutInflaterHolder layoutInflaterHolder, object source = null) : base(source)
        {
            _droidContext = droidContext;
            LayoutInflaterHolder = layoutInflaterHolder;
        }

        public IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }
        public LayoutInflater LayoutInflater => LayoutInflaterHolder?.LayoutInflater ?? LayoutInflater.From(_droidContext);

        public View BindingInflate(int resourceId, ViewGroup viewGroup) => BindingInflate(resourceId, viewGroup, viewGroup != null);

        public virtual View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot)
        {
            var source = LayoutInflater;
            var inflater = source.CloneInContext(source.Context ?? _droidContext);
            inflater.Factory2 = new MvxBindingLayoutInflaterFactory(inflater, this);
            (_inflating ??= new Stack<IMvxAndroidBindingContext>()).Push(this);
            try { return inflater.Inflate(resourceId, viewGroup, attachToRoot); }
            finally { _inflating.Pop(); }
        }
    }

    // Makes each view as usual, then binds the text of its MvxBind attribute to the binding context.
    public class MvxBindingLayoutInflaterFactory : Java.Lang.Object, LayoutInflater.IFactory2
    {
        readonly LayoutInflater _inflater;
        readonly IMvxBindingContext _context;

        public MvxBindingLayoutInflaterFactory(LayoutInflater inflater, IMvxBindingContext context)
        {
            _inflater = inflater;
            _context = context;
        }

        public View OnCreateView(string name, Context context, IAttributeSet attrs) => OnCreateView(null, name, context, attrs);

        public View OnCreateView(View parent, string name, Context context, IAttributeSet attrs)
        {
            var view = _inflater.CreateViewFromTag(parent, name, context, attrs);
            // Only MvxBind is read in this stub. MvvmCross also reads MvxLang to bind localised
            // text.
            var text = attrs?.GetAttributeValue(null, "MvxBind");
            if (view != null && !string.IsNullOrWhiteSpace(text))
                foreach (var description in MvxBindingDescriptionParser.Parse(text))
                {
                    var binding = new MvxFullBinding(view, description) { DataContext = _context.DataContext };
                    _context.RegisterBinding(view, binding);
                }
            return view;
        }
    }

    public static class MvxAndroidBindingContextOwnerExtensions
    {
        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup)
            => ((IMvxAndroidBindingContext)owner.BindingContext).BindingInflate(resourceId, viewGroup);

        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup, bool attachToRoot)
            => ((IMvxAndroidBindingContext)owner.BindingContext).BindingInflate(resourceId, viewGroup, attachToRoot);

        // Fragments: gives the binding context the inflater the fragment was handed.
        public static void EnsureBindingContextIsSet(this IMvxBindingContextOwner owner, LayoutInflater inflater = null)
        {
            var holder = inflater == null ? null : new MvxSimpleLayoutInflaterHolder(inflater);
            if (owner.BindingContext is IMvxAndroidBindingContext context)
            {
                if (context.LayoutInflaterHolder == null)
                    context.LayoutInflaterHolder = holder;
            }
            else
                owner.BindingContext = new MvxAndroidBindingContext(inflater?.Context, holder, owner.BindingContext?.DataContext);
        }
    }
}
