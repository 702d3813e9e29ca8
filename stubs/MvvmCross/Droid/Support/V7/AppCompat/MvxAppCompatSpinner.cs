// Stands in for MvvmCross.Droid.Support.V7.AppCompat.Widget: MvxAppCompatSpinner (items from ItemsSource through MvxItemTemplate/MvxDropDownItemTemplate, SelectedItem two-way, HandleItemSelected).
using System;
using System.Collections;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Util;
using AndroidX.AppCompat.Widget;
using MvvmCross.Platforms.Android.Binding.Views;

namespace MvvmCross.Droid.Support.V7.AppCompat.Widget
{
    public class MvxAppCompatSpinner : AppCompatSpinner
    {
        public MvxAppCompatSpinner(Context context, IAttributeSet attrs) : this(context, attrs, new MvxAdapter(context)) { }

        public MvxAppCompatSpinner(Context context, IAttributeSet attrs, IMvxAdapter adapter) : base(context, attrs)
        {
            adapter.ItemTemplateId = MvxListViewHelpers.ReadTemplate(context, attrs, "MvxItemTemplate");
            adapter.DropDownItemTemplateId = MvxListViewHelpers.ReadTemplate(context, attrs, "MvxDropDownItemTemplate");
            Adapter = adapter;
            ItemSelected += (s, e) =>
            {
                var item = Adapter?.GetRawItem(e.Position);
                if (Equals(item, _selectedItem))
                    return;
                _selectedItem = item;
                SelectedItemChanged?.Invoke(this, EventArgs.Empty);
                MvxListViewHelpers.Execute(HandleItemSelected, item);
            };
        }

        protected MvxAppCompatSpinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        object _selectedItem;

        public new IMvxAdapter Adapter
        {
            get => base.Adapter as IMvxAdapter;
            set => base.Adapter = MvxListViewHelpers.Swap(Adapter, value);
        }

        public IEnumerable ItemsSource { get => Adapter?.ItemsSource; set { if (Adapter != null) Adapter.ItemsSource = value; } }
        public ICommand HandleItemSelected { get; set; }
        public event EventHandler SelectedItemChanged;

        public new object SelectedItem
        {
            get => _selectedItem;
            set
            {
                var position = Adapter?.GetPosition(value) ?? -1;
                _selectedItem = value;
                if (position >= 0 && position != SelectedItemPosition)
                    SetSelection(position);
            }
        }
    }
}
