// Stands in for MvvmCross.Platforms.Android.Binding.Views: MvxAdapter (item views inflated from ItemTemplateId and bound to each item) and MvxListItemView.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.WeakSubscription;

namespace MvvmCross.Platforms.Android.Binding.Views
{
    public class MvxJavaContainer : Java.Lang.Object
    {
        public MvxJavaContainer(object value) { Object = value; }
        public object Object { get; }
        public override string ToString() => Object?.ToString();
    }

    public interface IMvxAdapter : IListAdapter, ISpinnerAdapter
    {
        int ItemTemplateId { get; set; }
        int DropDownItemTemplateId { get; set; }
        IEnumerable ItemsSource { get; set; }
        object GetRawItem(int position);
        int GetPosition(object value);
        void NotifyDataSetChanged();
    }

    public interface IMvxListItemView
    {
        int TemplateId { get; }
        View Content { get; }
        object DataContext { get; set; }
    }

    // An adapter's items: the source, its count and items, and the subscription to its collection changes.
    public sealed class MvxItemsSourceHolder
    {
        IDisposable _subscription;
        public IEnumerable Items { get; private set; }
        public int Count => Items?.Cast<object>().Count() ?? 0;
        public object ElementAt(int position) => Items?.Cast<object>().ElementAtOrDefault(position);

        public void Set(IEnumerable items, EventHandler<NotifyCollectionChangedEventArgs> changed)
        {
            _subscription?.Dispose();
            Items = items;
            _subscription = (items as INotifyCollectionChanged)?.WeakSubscribe(changed);
        }
    }

    public class MvxAdapter : BaseAdapter, IMvxAdapter
    {
        readonly MvxItemsSourceHolder _items = new MvxItemsSourceHolder();

        public MvxAdapter(Context context) : this(context, MvxAndroidBindingContext.Current ?? new MvxAndroidBindingContext(context, null)) { }

        public MvxAdapter(Context context, IMvxAndroidBindingContext bindingContext)
        {
            Context = context;
            BindingContext = bindingContext ?? new MvxAndroidBindingContext(context, null);
        }

        protected MvxAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected Context Context { get; }
        protected IMvxAndroidBindingContext BindingContext { get; }
        public bool ReloadOnAllItemsSourceSets { get; set; }
        public int ItemTemplateId { get; set; }
        public int DropDownItemTemplateId { get; set; }

        public virtual IEnumerable ItemsSource { get => _items.Items; set => SetItemsSource(value); }

        protected virtual void SetItemsSource(IEnumerable value)
        {
            if (Equals(_items.Items, value) && !ReloadOnAllItemsSourceSets)
                return;
            _items.Set(value, OnItemsSourceCollectionChanged);
            NotifyDataSetChanged();
        }

        protected virtual void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => NotifyDataSetChanged(e);
        public virtual void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e) => NotifyDataSetChanged();

        public override int Count => _items.Count;
        public virtual object GetRawItem(int position) => _items.ElementAt(position);
        public override Java.Lang.Object GetItem(int position) => new MvxJavaContainer(GetRawItem(position));
        public override long GetItemId(int position) => position;

        public virtual int GetPosition(object value) => _items.Items?.Cast<object>().ToList().IndexOf(value) ?? -1;

        public override View GetView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent, ItemTemplateId);
        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
            => GetView(position, convertView, parent, DropDownItemTemplateId != 0 ? DropDownItemTemplateId : ItemTemplateId);

        protected virtual View GetView(int position, View convertView, ViewGroup parent, int templateId)
            => position < 0 || position >= Count ? null : GetBindableView(convertView, GetRawItem(position), parent, templateId);

        protected virtual View GetBindableView(View convertView, object dataContext, ViewGroup parent, int templateId)
        {
            // With no item template, this stub makes a bare TextView holding the item's ToString.
            // MvvmCross instead inflates Android's simple_list_item_1 layout and sets its text
            // that way.
            if (templateId == 0)
                return new TextView(Context) { Text = dataContext?.ToString() };
            if (convertView is IMvxListItemView existing && existing.TemplateId == templateId)
            {
                BindBindableView(dataContext, existing);
                return convertView;
            }
            var view = CreateBindableView(dataContext, parent, templateId);
            BindBindableView(dataContext, view);
            return view as View;
        }

        protected virtual void BindBindableView(object source, IMvxListItemView viewToUse) => viewToUse.DataContext = source;

        protected virtual IMvxListItemView CreateBindableView(object dataContext, ViewGroup parent, int templateId)
            => new MvxListItemView(Context, BindingContext.LayoutInflaterHolder, dataContext, parent, templateId);
    }

    // An item's view: the template inflated with its bindings, the item as data context.
    public class MvxListItemView : FrameLayout, IMvxListItemView, IMvxBindingContextOwner
    {
        public MvxListItemView(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, object dataContext, ViewGroup parent, int templateId)
            : base(context)
        {
            TemplateId = templateId;
            BindingContext = new MvxAndroidBindingContext(context, layoutInflaterHolder, dataContext);
            Content = BindingContext.BindingInflate(templateId, this, false);
            AddView(Content);
        }

        protected MvxListItemView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int TemplateId { get; }
        public View Content { get; }
        public IMvxAndroidBindingContext BindingContext { get; set; }
        IMvxBindingContext IMvxBindingContextOwner.BindingContext { get => BindingContext; set => BindingContext = (IMvxAndroidBindingContext)value; }

        public object DataContext { get => BindingContext.DataContext; set => BindingContext.DataContext = value; }
    }

    // The list views' shared parts: reading the item template attributes and running item-click commands.
    public static class MvxListViewHelpers
    {
        public static int ReadTemplate(Context context, IAttributeSet attrs, string name)
        {
            var value = attrs?.GetAttributeValue(null, name);
            return value == null ? 0 : (context?.Resources ?? global::Android.Content.Res.Resources.System).ResolveReference(value);
        }

        public static void Execute(System.Windows.Input.ICommand command, object item)
        {
            if (command != null && command.CanExecute(item))
                command.Execute(item);
        }

        // Gives the adapter the view's item template and runs the view's ItemClick command with the tapped item.
        public static IMvxAdapter Attach(AdapterView view, IMvxAdapter adapter, IAttributeSet attrs, Func<System.Windows.Input.ICommand> itemClick)
        {
            adapter.ItemTemplateId = ReadTemplate(view.Context, attrs, "MvxItemTemplate");
            view.ItemClick += (s, e) => Execute(itemClick(), (view.GetItemAtPosition(e.Position) as MvxJavaContainer)?.Object);
            return adapter;
        }

        public static IMvxAdapter Swap(IMvxAdapter existing, IMvxAdapter value)
        {
            if (existing != null && value != null && !ReferenceEquals(existing, value))
            {
                if (value.ItemsSource == null)
                    value.ItemsSource = existing.ItemsSource;
                if (value.ItemTemplateId == 0)
                    value.ItemTemplateId = existing.ItemTemplateId;
            }
            return value;
        }
    }
}
