// Stands in for MvvmCross.Droid.Support.V7.RecyclerView: MvxRecyclerView, MvxRecyclerAdapter (holders inflated from ItemTemplateId, bound to each item) and MvxRecyclerViewHolder.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;

namespace MvvmCross.Droid.Support.V7.RecyclerView
{
    public class MvxRecyclerView : AndroidX.RecyclerView.Widget.RecyclerView
    {
        public MvxRecyclerView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public MvxRecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            SetLayoutManager(new AndroidX.RecyclerView.Widget.LinearLayoutManager(context));
            Adapter = new MvxRecyclerAdapter(MvxAndroidBindingContext.Current ?? new MvxAndroidBindingContext(context, null))
            {
                ItemTemplateId = MvxListViewHelpers.ReadTemplate(context, attrs, "MvxItemTemplate")
            };
        }

        protected MvxRecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        // A new adapter takes over the items, template and commands of the one it replaces.
        public new MvxRecyclerAdapter Adapter
        {
            get => GetAdapter() as MvxRecyclerAdapter;
            set => SetAdapter(value);
        }

        public override void SetAdapter(Adapter adapter)
        {
            // The new adapter keeps any items, template or click command it already has and only
            // takes the ones it lacks, and the old adapter keeps its items; MvvmCross copies these
            // onto the new adapter regardless and clears the old adapter's items.
            if (GetAdapter() is MvxRecyclerAdapter old && adapter is MvxRecyclerAdapter next && !ReferenceEquals(old, next))
            {
                next.ItemsSource ??= old.ItemsSource;
                if (next.ItemTemplateId == 0) next.ItemTemplateId = old.ItemTemplateId;
                next.ItemClick ??= old.ItemClick;
            }
            base.SetAdapter(adapter);
        }

        public IEnumerable ItemsSource { get => Adapter?.ItemsSource; set { if (Adapter != null) Adapter.ItemsSource = value; } }
        public int ItemTemplateId { get => Adapter?.ItemTemplateId ?? 0; set { if (Adapter != null) Adapter.ItemTemplateId = value; } }
        public ICommand ItemClick { get => Adapter?.ItemClick; set { if (Adapter != null) Adapter.ItemClick = value; } }
    }

    public class MvxRecyclerAdapter : AndroidX.RecyclerView.Widget.RecyclerView.Adapter
    {
        readonly MvxItemsSourceHolder _items = new MvxItemsSourceHolder();

        public MvxRecyclerAdapter() : this(MvxAndroidBindingContext.Current) { }
        public MvxRecyclerAdapter(IMvxAndroidBindingContext bindingContext) { BindingContext = bindingContext ?? new MvxAndroidBindingContext(null, null); }
        protected MvxRecyclerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected IMvxAndroidBindingContext BindingContext { get; }
        public int ItemTemplateId { get; set; }
        public virtual ICommand ItemClick { get; set; }

        public virtual IEnumerable ItemsSource
        {
            get => _items.Items;
            set
            {
                if (ReferenceEquals(_items.Items, value))
                    return;
                _items.Set(value, OnItemsSourceCollectionChanged);
                NotifyDataSetChanged();
            }
        }

        protected virtual void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => NotifyDataSetChanged(e);
        public virtual void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e) => NotifyDataSetChanged();

        public override int ItemCount => _items.Count;
        public virtual object GetItem(int position) => _items.ElementAt(position);

        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var context = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            var holder = new MvxRecyclerViewHolder(InflateViewForHolder(parent, viewType, context), context);
            holder.Click += (s, e) => MvxListViewHelpers.Execute(ItemClick, holder.DataContext);
            return holder;
        }

        protected virtual View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
            => bindingContext.BindingInflate(ItemTemplateId, parent, false);

        public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position)
        {
            if (holder is MvxRecyclerViewHolder mvxHolder)
                mvxHolder.DataContext = GetItem(position);
        }
    }

    public class MvxRecyclerViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder, IMvxBindingContextOwner
    {
        public MvxRecyclerViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView)
        {
            BindingContext = context;
            itemView.Click += (s, e) => Click?.Invoke(this, EventArgs.Empty);
        }

        protected MvxRecyclerViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler Click;
        public IMvxAndroidBindingContext BindingContext { get; set; }
        IMvxBindingContext IMvxBindingContextOwner.BindingContext { get => BindingContext; set => BindingContext = (IMvxAndroidBindingContext)value; }
        public object DataContext { get => BindingContext.DataContext; set => BindingContext.DataContext = value; }
    }
}
