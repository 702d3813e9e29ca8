// Stands in for the Java side of com.calrario.materialdatetimepicker: what its two dialogs share (their plain Android
// views, Java enums, calls to Java objects and the dialog's own DialogFragment part).
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.Interop;

namespace JavaLibraries.MaterialDateTimePicker
{
    /// <summary>A Java enum constant: its binding's static properties read these fields.</summary>
    public abstract class JavaEnum
    {
        readonly string _name;
        protected JavaEnum(string name, int ordinal) { _name = name; Ordinal = ordinal; }
        public int Ordinal { get; }
        public string Name() => _name;
        public override string ToString() => _name;
    }

    /// <summary>Builds the dialogs' views; their ids are the library's (mdtp_*), merged into the app's resources.</summary>
    internal static class PickerViews
    {
        public static T Add<T>(ViewGroup parent, T view, string id, string text = null, Action click = null) where T : View
        {
            var resId = parent.Context.Resources.GetIdentifier(id, "id", null);
            if (resId != 0)
                view.Id = resId;
            if (view is TextView tv && text != null)
                tv.Text = text;
            if (click != null)
                view.Click += (s, e) => click();
            parent.AddView(view);
            return view;
        }

        public static TextView Text(ViewGroup parent, string id, Action click = null) => Add(parent, new TextView(parent.Context), id, "", click);

        public static Button Button(ViewGroup parent, string id, string text, Action click) => Add(parent, new Button(parent.Context), id, text, click);

        public static LinearLayout Row(ViewGroup parent, string id) => Add(parent, new LinearLayout(parent.Context) { Orientation = Orientation.Horizontal }, id);

        /// <summary>A list of text cells; picking a disabled cell does nothing.</summary>
        public static TList List<TList>(ViewGroup parent, TList list, string id, Func<int> count, Func<int, string> label, Func<int, bool> enabled, Func<int, bool> selected, Func<int, bool> marked, Action<int> pick) where TList : AbsListView
        {
            list.Adapter = new CellAdapter(parent.Context, count, label, enabled, selected, marked);
            list.ItemClick += (s, e) => { if (enabled(e.Position)) pick(e.Position); };
            return Add(parent, list, id);
        }

        public static void Refresh(AbsListView list) => ((BaseAdapter)list.Adapter).NotifyDataSetChanged();

        /// <summary>Calls a Java method on a Java object: a Java-side one, or a managed implementation through its binding.</summary>
        public static object Call(object target, string name, string signature, params object[] args) =>
            target == null ? null : JniRuntime.Call(target, null, name, signature, args);

        /// <summary>The dialog's DialogFragment part lives in its managed peer.</summary>
        public static void Dismiss(object dialog) => (JniRuntime.PeerOf(dialog) as AndroidX.Fragment.App.DialogFragment)?.Dismiss();

        sealed class CellAdapter : BaseAdapter
        {
            readonly Context _context;
            readonly Func<int> _count;
            readonly Func<int, string> _label;
            readonly Func<int, bool> _enabled, _selected, _marked;

            public CellAdapter(Context context, Func<int> count, Func<int, string> label, Func<int, bool> enabled, Func<int, bool> selected, Func<int, bool> marked)
            {
                (_context, _count, _label, _enabled, _selected, _marked) = (context, count, label, enabled, selected, marked);
            }

            public override int Count => _count();
            public override Java.Lang.Object GetItem(int position) => new Java.Lang.String(_label(position));
            public override long GetItemId(int position) => position;
            public override bool IsEnabled(int position) => _enabled(position);
            public override View GetView(int position, View convertView, ViewGroup parent) =>
                new TextView(_context) { Text = _label(position), Enabled = _enabled(position), Selected = _selected(position), Activated = _marked(position) };
        }
    }
}
