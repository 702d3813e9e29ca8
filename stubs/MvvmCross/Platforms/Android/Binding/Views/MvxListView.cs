// Stands in for MvvmCross.Platforms.Android.Binding.Views: MvxListView and MvxGridView (ItemsSource, item template from local:MvxItemTemplate, ItemClick command).
using System;
using System.Collections;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace MvvmCross.Platforms.Android.Binding.Views
{
    public class MvxListView : ListView
    {
        public MvxListView(Context context, IAttributeSet attrs) : this(context, attrs, new MvxAdapter(context)) { }
        public MvxListView(Context context, IAttributeSet attrs, IMvxAdapter adapter) : base(context, attrs) => Adapter = MvxListViewHelpers.Attach(this, adapter, attrs, () => ItemClick);
        protected MvxListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public new IMvxAdapter Adapter { get => base.Adapter as IMvxAdapter; set => base.Adapter = MvxListViewHelpers.Swap(Adapter, value); }
        public IEnumerable ItemsSource { get => Adapter?.ItemsSource; set => Adapter.ItemsSource = value; }
        /// <summary>
        /// This stub has only the ItemClick command. MvvmCross's MvxListView also has an
        /// ItemLongClick command.
        /// </summary>
        public new ICommand ItemClick { get; set; }
    }

    public class MvxGridView : GridView
    {
        public MvxGridView(Context context, IAttributeSet attrs) : this(context, attrs, new MvxAdapter(context)) { }
        public MvxGridView(Context context, IAttributeSet attrs, IMvxAdapter adapter) : base(context, attrs) => Adapter = MvxListViewHelpers.Attach(this, adapter, attrs, () => ItemClick);
        protected MvxGridView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public new IMvxAdapter Adapter { get => base.Adapter as IMvxAdapter; set => base.Adapter = MvxListViewHelpers.Swap(Adapter, value); }
        public IEnumerable ItemsSource { get => Adapter?.ItemsSource; set => Adapter.ItemsSource = value; }
        public new ICommand ItemClick { get; set; }
    }
}
