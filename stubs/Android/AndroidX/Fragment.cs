// Stands in for Android (Mono.Android / AndroidX / Material): AndroidX.Fragment.App Fragment, FragmentActivity, FragmentManager (state machine, back stack), FragmentTransaction, DialogFragment.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;

namespace Android.App
{
    public enum DialogFragmentStyle { NoFrame = 2 }
}

namespace AndroidX.Fragment.App
{
    public class Fragment : Java.Lang.Object
    {
        internal int State;
        internal int ContainerId;
        private FragmentManager _childManager;

        public Fragment() { }
        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public FragmentActivity Activity => FragmentManager?.Activity;
        public Context Context => Activity;
        public Java.Lang.Object Host => Activity;
        public Resources Resources => RequireContext().Resources;
        public View View { get; private set; }
        public Bundle Arguments { get; set; }
        public string Tag { get; internal set; }
        public int Id => ContainerId;
        public FragmentManager FragmentManager { get; internal set; }
        public FragmentManager ParentFragmentManager => FragmentManager ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not associated with a fragment manager.");
        public FragmentManager ChildFragmentManager => _childManager ??= new FragmentManager(this);
        public Fragment ParentFragment => FragmentManager?.Parent;
        public bool IsAdded => FragmentManager != null && FragmentManager.Added.Contains(this);
        public bool IsDetached { get; internal set; }
        public bool IsHidden { get; internal set; }
        public bool IsRemoving { get; internal set; }
        public bool IsResumed => State >= 4;
        public bool IsVisible => IsAdded && !IsHidden && View != null && View.IsAttachedToWindow && View.Visibility == ViewStates.Visible;
        public bool HasOptionsMenu { get; set; }
        public LayoutInflater LayoutInflater => OnGetLayoutInflater(null);
        public Context RequireContext() => Context ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to a context.");
        public string GetString(int resId) => Resources.GetString(resId);
        public string GetText(int resId) => GetString(resId);

        public virtual LayoutInflater OnGetLayoutInflater(Bundle savedInstanceState) => LayoutInflater.From(RequireContext());
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        /// <summary>
        /// Never called by this stub's manager, and every lifecycle call below gets a null
        /// savedInstanceState; AndroidX saves and restores fragment state across recreation.
        /// </summary>
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void OnLowMemory() { }
        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);
        /// <summary>
        /// The request code goes to the activity unchanged, so the result reaches the activity
        /// rather than this fragment's OnActivityResult as it would in AndroidX.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode) => Activity.StartActivityForResult(intent, requestCode);

        // ---- driven by the FragmentManager ----
        internal virtual void PerformCreateView(ViewGroup container)
        {
            var inflater = OnGetLayoutInflater(null);
            View = OnCreateView(inflater, container, null);
            if (View == null) return;
            if (container != null) container.AddView(View);
            if (IsHidden) View.Visibility = ViewStates.Gone;
            OnViewCreated(View, null);
        }

        internal virtual void PerformDestroyView()
        {
            OnDestroyView();
            (View?.Parent as ViewGroup)?.RemoveView(View);
            View = null;
        }

        internal void DispatchChildren(int state) => _childManager?.DispatchState(state);
        /// <summary>
        /// Prints only the type name and tag; AndroidX's text also carries an identity hash and id,
        /// so messages built from it differ.
        /// </summary>
        public override string ToString() => GetType().Name + (Tag != null ? "{" + Tag + "}" : "");
    }

    public class FragmentManager : Java.Lang.Object
    {
        public const int PopBackStackInclusive = 1;
        internal readonly List<Fragment> Added = new List<Fragment>();
        private readonly List<FragmentTransaction> _backStack = new List<FragmentTransaction>();
        private readonly List<FragmentTransaction> _pending = new List<FragmentTransaction>();
        private bool _scheduled;
        private int _state;

        internal FragmentManager(FragmentActivity activity) { HostActivity = activity; }
        /// <summary>A child manager first asked for once its fragment is resumed starts resumed (before that, the fragment's moves bring it up).</summary>
        internal FragmentManager(Fragment parent) { Parent = parent; _state = parent.IsResumed ? 4 : 0; }
        private FragmentActivity HostActivity { get; }
        internal Fragment Parent { get; }
        internal FragmentActivity Activity => HostActivity ?? Parent?.Activity;

        public IList<Fragment> Fragments => Added.ToList();
        public int BackStackEntryCount => _backStack.Count;
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        /// <summary>
        /// Also searches child managers' fragments, which AndroidX's FindFragmentById does not; the
        /// Select may also create a child manager for each added fragment it visits.
        /// </summary>
        public Fragment FindFragmentById(int id) => Added.LastOrDefault(f => f.ContainerId == id) ?? Added.Select(f => f.ChildFragmentManager.FindFragmentById(id)).FirstOrDefault(f => f != null);
        public Fragment FindFragmentByTag(string tag) => tag == null ? null : Added.LastOrDefault(f => f.Tag == tag) ?? _backStack.SelectMany(r => r.Removed).LastOrDefault(f => f.Tag == tag);

        internal void Enqueue(FragmentTransaction t)
        {
            _pending.Add(t);
            if (_scheduled) return;
            _scheduled = true;
            new Handler().Post(() => ExecutePendingTransactions());
        }

        public bool ExecutePendingTransactions()
        {
            _scheduled = false;
            var any = false;
            while (_pending.Count > 0)
            {
                var t = _pending[0];
                _pending.RemoveAt(0);
                ExecuteNow(t);
                any = true;
            }
            return any;
        }

        internal void ExecuteNow(FragmentTransaction t)
        {
            t.Run(this, false);
            if (t.AddToBackStackRequested)
            {
                _backStack.Add(t);
            }
        }

        public bool PopBackStackImmediate() => Pop(_backStack.Count - 1);

        public bool PopBackStackImmediate(string name, int flags) =>
            name == null ? ((flags & PopBackStackInclusive) != 0 ? Pop(0) : Pop(_backStack.Count - 1)) : PopTo(_backStack.FindLastIndex(r => r.Name == name), flags);

        private bool PopTo(int index, int flags) => index >= 0 && Pop((flags & PopBackStackInclusive) != 0 ? index : index + 1);

        /// <summary>Undoes the back stack records from the top down to (and including) <paramref name="downTo"/>.</summary>
        private bool Pop(int downTo)
        {
            ExecutePendingTransactions();
            if (downTo < 0 || downTo >= _backStack.Count) return false;
            for (var i = _backStack.Count - 1; i >= downTo; i--)
            {
                var record = _backStack[i];
                _backStack.RemoveAt(i);
                record.Run(this, true);
            }
            return true;
        }

        // ---- state ----
        internal void DispatchState(int state)
        {
            ExecutePendingTransactions();
            _state = state;
            var list = state > 0 ? Added.ToList() : Added.AsEnumerable().Reverse().ToList();
            foreach (var f in list) MoveToState(f, Target(f));
        }

        private int Target(Fragment f) => Math.Min(_state, f.IsDetached ? 1 : 4);

        internal void AddFragment(Fragment f, int containerId, string tag)
        {
            f.FragmentManager = this;
            f.ContainerId = containerId;
            if (tag != null) f.Tag = tag;
            f.IsRemoving = false;
            if (!Added.Contains(f)) Added.Add(f);
            MoveToState(f, Target(f));
        }

        internal void RemoveFragment(Fragment f, bool keep)
        {
            Added.Remove(f);
            f.IsRemoving = true;
            MoveToState(f, keep ? Math.Min(1, f.State) : 0);
            if (!keep && f.State == 0) f.FragmentManager = null;
        }

        internal void SetHidden(Fragment f, bool hidden)
        {
            if (f.IsHidden == hidden) return;
            f.IsHidden = hidden;
            if (f.View != null) f.View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
        }

        internal void SetDetached(Fragment f, bool detached)
        {
            f.IsDetached = detached;
            MoveToState(f, Target(f));
        }

        private ViewGroup FindContainer(Fragment f)
        {
            if (f.ContainerId == 0) return null;
            var root = Parent != null ? Parent.View : Activity?.Window.DecorView;
            var container = root?.FindViewById(f.ContainerId) as ViewGroup;
            if (container == null)
            {
                string name;
                try { name = Resources.System.GetResourceEntryName(f.ContainerId); } catch (Resources.NotFoundException) { name = "unknown"; }
                throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + f.ContainerId.ToString("x") + " (" + name + ") for fragment " + f);
            }
            return container;
        }

        internal void MoveToState(Fragment f, int target)
        {
            while (f.State < target)
            {
                switch (f.State)
                {
                    case 0:
                        f.FragmentManager = this;
                        f.OnCreate(null);
                        f.DispatchChildren(1);
                        break;
                    case 1:
                        f.PerformCreateView(FindContainer(f));
                        f.OnActivityCreated(null);
                        f.DispatchChildren(2);
                        break;
                    case 2:
                        f.OnStart();
                        f.DispatchChildren(3);
                        break;
                    case 3:
                        f.OnResume();
                        f.DispatchChildren(4);
                        break;
                }
                f.State++;
                if (f.State == 4 && f.HasOptionsMenu) Activity?.InvalidateOptionsMenu();
            }
            while (f.State > target)
            {
                switch (f.State)
                {
                    case 4:
                        f.DispatchChildren(3);
                        f.OnPause();
                        break;
                    case 3:
                        f.DispatchChildren(2);
                        f.OnStop();
                        break;
                    case 2:
                        f.DispatchChildren(1);
                        f.PerformDestroyView();
                        break;
                    case 1:
                        f.DispatchChildren(0);
                        f.OnDestroy();
                        f.OnDetach();
                        break;
                }
                f.State--;
            }
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private enum Cmd { Add, Replace, Remove, Hide, Show, Detach, Attach }
        private readonly FragmentManager _manager;
        private readonly List<(Cmd Cmd, Fragment Fragment, int Container, string Tag)> _ops = new List<(Cmd, Fragment, int, string)>();
        /// <summary>What executing did, for undoing it on pop: (added?, fragment, container, tag) and show/hide/attach flips.</summary>
        private readonly List<(Cmd Cmd, Fragment Fragment, int Container, string Tag)> _done = new List<(Cmd, Fragment, int, string)>();
        private bool _committed;

        internal FragmentTransaction(FragmentManager manager) { _manager = manager; }
        internal bool AddToBackStackRequested { get; private set; }
        internal IEnumerable<Fragment> Removed => _done.Where(d => d.Cmd == Cmd.Remove).Select(d => d.Fragment);
        internal string Name { get; private set; }

        private FragmentTransaction Op(Cmd cmd, Fragment f, int container = 0, string tag = null)
        {
            _ops.Add((cmd, f, container, tag));
            return this;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Op(Cmd.Add, fragment, containerViewId);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Op(Cmd.Add, fragment, containerViewId, tag);
        public FragmentTransaction Add(Fragment fragment, string tag) => Op(Cmd.Add, fragment, 0, tag);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Op(Cmd.Replace, fragment, containerViewId);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => Op(Cmd.Replace, fragment, containerViewId, tag);
        public FragmentTransaction Remove(Fragment fragment) => Op(Cmd.Remove, fragment);
        public FragmentTransaction Hide(Fragment fragment) => Op(Cmd.Hide, fragment);
        public FragmentTransaction Show(Fragment fragment) => Op(Cmd.Show, fragment);
        public FragmentTransaction Detach(Fragment fragment) => Op(Cmd.Detach, fragment);
        public FragmentTransaction Attach(Fragment fragment) => Op(Cmd.Attach, fragment);
        public FragmentTransaction AddToBackStack(string name) { AddToBackStackRequested = true; Name = name; return this; }
        /// <summary>
        /// Animation and transition settings are ignored by this stub; AndroidX plays them when the
        /// transaction runs.
        /// </summary>
        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;
        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;
        public FragmentTransaction SetTransitionStyle(int styleRes) => this;

        private void CheckCommit()
        {
            if (_committed) throw new Java.Lang.IllegalStateException("commit already called");
            _committed = true;
        }

        /// <summary>
        /// Returns 0 for every back-stack commit and -1 otherwise; AndroidX returns the new back
        /// stack entry's own identifier. No state-saved check is made, so this and
        /// CommitAllowingStateLoss behave alike, while AndroidX's Commit throws once the host has
        /// saved its state.
        /// </summary>
        public int Commit() { CheckCommit(); _manager.Enqueue(this); return AddToBackStackRequested ? 0 : -1; }
        public int CommitAllowingStateLoss() => Commit();
        /// <summary>
        /// Runs at once without the pending queue; AndroidX's CommitNow throws if AddToBackStack
        /// was called, which this stub allows and records on the back stack.
        /// </summary>
        public void CommitNow() { CheckCommit(); _manager.ExecuteNow(this); }
        public void CommitNowAllowingStateLoss() => CommitNow();

        /// <summary>Executes the operations, or (pop) undoes what executing did, newest first.</summary>
        internal void Run(FragmentManager fm, bool pop)
        {
            if (pop)
            {
                for (var i = _done.Count - 1; i >= 0; i--)
                {
                    var (cmd, f, container, tag) = _done[i];
                    switch (cmd)
                    {
                        case Cmd.Add: fm.RemoveFragment(f, false); break;
                        case Cmd.Remove: fm.AddFragment(f, container, tag); break;
                        case Cmd.Hide: fm.SetHidden(f, false); break;
                        case Cmd.Show: fm.SetHidden(f, true); break;
                        case Cmd.Detach: fm.SetDetached(f, false); break;
                        case Cmd.Attach: fm.SetDetached(f, true); break;
                    }
                }
                return;
            }
            _done.Clear();
            foreach (var (cmd, f, container, tag) in _ops)
            {
                switch (cmd)
                {
                    case Cmd.Replace:
                        foreach (var old in fm.Added.Where(a => a.ContainerId == container && a != f).ToList())
                        {
                            fm.RemoveFragment(old, AddToBackStackRequested);
                            _done.Add((Cmd.Remove, old, old.ContainerId, old.Tag));
                        }
                        fm.AddFragment(f, container, tag);
                        _done.Add((Cmd.Add, f, container, tag));
                        break;
                    case Cmd.Add:
                        fm.AddFragment(f, container, tag);
                        _done.Add((Cmd.Add, f, container, tag));
                        break;
                    case Cmd.Remove:
                        var c = f.ContainerId;
                        fm.RemoveFragment(f, AddToBackStackRequested);
                        _done.Add((Cmd.Remove, f, c, f.Tag));
                        break;
                    case Cmd.Hide: fm.SetHidden(f, true); _done.Add((cmd, f, 0, null)); break;
                    case Cmd.Show: fm.SetHidden(f, false); _done.Add((cmd, f, 0, null)); break;
                    case Cmd.Detach: fm.SetDetached(f, true); _done.Add((cmd, f, 0, null)); break;
                    case Cmd.Attach: fm.SetDetached(f, false); _done.Add((cmd, f, 0, null)); break;
                }
            }
        }
    }

    public class FragmentActivity : Activity
    {
        private FragmentManager _fragments;
        public FragmentActivity() { }
        protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public FragmentManager SupportFragmentManager => _fragments ??= new FragmentManager(this);

        protected override void OnCreate(Bundle savedInstanceState) { base.OnCreate(savedInstanceState); SupportFragmentManager.DispatchState(1); }
        protected override void OnStart() { base.OnStart(); SupportFragmentManager.DispatchState(2); SupportFragmentManager.DispatchState(3); }
        protected override void OnPostResume() { base.OnPostResume(); SupportFragmentManager.DispatchState(4); }
        protected override void OnPause() { SupportFragmentManager.DispatchState(3); base.OnPause(); }
        protected override void OnStop() { SupportFragmentManager.DispatchState(2); base.OnStop(); }
        protected override void OnDestroy() { SupportFragmentManager.DispatchState(0); base.OnDestroy(); }

        /// <summary>Back pops the fragment back stack first, then finishes.</summary>
        public override void OnBackPressed()
        {
            if (SupportFragmentManager.BackStackEntryCount > 0) SupportFragmentManager.PopBackStackImmediate();
            else base.OnBackPressed();
        }

        public override void InvalidateOptionsMenu()
        {
            base.InvalidateOptionsMenu();
            if (OptionsMenu == null) return;
            foreach (var f in ResumedWithMenu(SupportFragmentManager)) f.OnCreateOptionsMenu(OptionsMenu, MenuInflater);
        }

        private static IEnumerable<Fragment> ResumedWithMenu(FragmentManager fm) =>
            fm.Fragments.Where(f => f.IsResumed && !f.IsHidden).SelectMany(f => (f.HasOptionsMenu ? new[] { f } : new Fragment[0]).Concat(ResumedWithMenu(f.ChildFragmentManager)));

        /// <summary>An options item tapped: the activity first, then fragments with menus.</summary>
        public bool PerformOptionsItemSelected(IMenuItem item) =>
            OnOptionsItemSelected(item) || ResumedWithMenu(SupportFragmentManager).Any(f => f.OnOptionsItemSelected(item));
    }

    public class DialogFragment : Fragment, IDialogInterfaceOnDismissListener, IDialogInterfaceOnCancelListener
    {
        public const int StyleNormal = 0;
        public const int StyleNoFrame = 2;
        private bool _dismissed = true;

        public DialogFragment() { }
        protected DialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Dialog Dialog { get; private set; }
        public bool ShowsDialog { get; set; } = true;
        public bool Cancelable { get; set; } = true;
        public int Theme { get; private set; }
        public int Style { get; private set; }
        public void SetStyle(int style, int theme) { Style = style; Theme = theme; }

        public virtual void Show(FragmentManager manager, string tag)
        {
            _dismissed = false;
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public virtual int Show(FragmentTransaction transaction, string tag)
        {
            _dismissed = false;
            transaction.Add(this, tag);
            return transaction.Commit();
        }

        public virtual void Dismiss() => DismissInternal();
        public virtual void DismissAllowingStateLoss() => DismissInternal();

        private void DismissInternal()
        {
            if (_dismissed) return;
            _dismissed = true;
            Dialog?.Dismiss();
            // Removes synchronously with CommitNow; AndroidX's Dismiss commits the removal through
            // the asynchronous queue.
            if (FragmentManager != null && IsAdded) FragmentManager.BeginTransaction().Remove(this).CommitNow();
        }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(RequireContext(), Theme);
        public virtual void OnDismiss(IDialogInterface dialog) => DismissInternal();
        public virtual void OnCancel(IDialogInterface dialog) { }

        public override LayoutInflater OnGetLayoutInflater(Bundle savedInstanceState)
        {
            if (ShowsDialog && Dialog == null)
            {
                Dialog = OnCreateDialog(savedInstanceState);
                Dialog.SetCancelable(Cancelable);
                Dialog.SetOnDismissListener(this);
                Dialog.SetOnCancelListener(this);
            }
            return base.OnGetLayoutInflater(savedInstanceState);
        }

        internal override void PerformCreateView(ViewGroup container)
        {
            base.PerformCreateView(ShowsDialog ? null : container);
            if (ShowsDialog && View != null) Dialog.SetContentView(View);
        }

        public override void OnStart()
        {
            base.OnStart();
            if (ShowsDialog && Dialog != null) { _dismissed = false; Dialog.Show(); }
        }

        public override void OnStop()
        {
            base.OnStop();
            Dialog?.Hide();
        }

        internal override void PerformDestroyView()
        {
            var d = Dialog;
            Dialog = null;
            if (d != null && d.IsShowing) { _dismissed = true; d.Dismiss(); }
            base.PerformDestroyView();
        }
    }
}
