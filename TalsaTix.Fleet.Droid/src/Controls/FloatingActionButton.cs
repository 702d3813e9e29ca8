/*
 * A Material floating action button that is checkable: each click flips Checked, and each real
 * change of Checked is reported to a single listener.
 */
using Android.Content;
using Android.Util;

namespace TalsaTix.Fleet.Droid.Controls
{
    /// <summary>
    /// A Material floating action button that is checkable: each tap flips Checked and tells the
    /// listener.
    /// </summary>
    public class FloatingActionButton : Google.Android.Material.FloatingActionButton.FloatingActionButton
    {
        private IOnCheckedChangeListener _listener;
        private bool _checked;

        public FloatingActionButton(Context context) : this(context, null)
        {
        }

        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // The toggle is attached in the constructor, so every tap goes through the Checked
            // setter.
            Click += (sender, e) => Checked = !Checked;
        }

        public bool Checked
        {
            get => _checked;
            set
            {
                // The listener is told only when the value changes, and that holds for assignments
                // from code as well as for taps.
                if (_checked != value)
                {
                    _checked = value;
                    _listener?.OnCheckedChanged(this, value);
                }
            }
        }

        public void SetOnCheckedChangeListener(IOnCheckedChangeListener listener) => _listener = listener;

        public interface IOnCheckedChangeListener
        {
            void OnCheckedChanged(FloatingActionButton fabView, bool isChecked);
        }
    }
}
