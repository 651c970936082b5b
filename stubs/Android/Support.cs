// Stands in for the Android Support libraries: V4 fragments and compat helpers, V7 AppCompat, RecyclerView and Toolbar, Design.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
    /// <summary>
    /// Lifecycle states run by its FragmentManager: 0 detached, 1 created, 2 view created,
    /// 3 started, 4 resumed.
    /// </summary>
    public class Fragment : Java.Lang.Object
    {
        internal int State;
        internal int ContainerId;
        internal FragmentManager Manager;
        private bool hasOptionsMenu;

        public Bundle Arguments { get; set; }

        public FragmentActivity Activity { get; internal set; }

        public Context Context => Activity;

        public Android.Views.View View { get; private set; }

        public string Tag { get; internal set; }

        public bool IsAdded => Manager?.Added.Contains(this) == true;
        public bool IsVisible => IsAdded && View?.Parent != null && View.Visibility == ViewStates.Visible;

        public bool HasOptionsMenu
        {
            get => hasOptionsMenu;
            set
            {
                hasOptionsMenu = value;
                if (IsAdded)
                    Activity?.InvalidateOptionsMenu();
            }
        }

        /// <summary>
        /// Goes straight to the activity field, so before the fragment is attached, or after it is
        /// detached, this throws a NullReferenceException rather than Android's
        /// IllegalStateException.
        /// </summary>
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);
        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(Android.Views.View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        internal void MoveTo(int target)
        {
            while (State < target)
            {
                switch (++State)
                {
                    case 1:
                        Activity = Manager.Activity;
                        OnAttach(Activity);
                        OnCreate(null);
                        break;
                    case 2:
                        var container = ContainerId == 0 ? null : Manager.Activity.FindViewById(ContainerId) as ViewGroup
                            ?? throw new InvalidOperationException($"No view found for id 0x{ContainerId:x8} ({Manager.Activity.Resources.GetResourceEntryName(ContainerId)}) for fragment {GetType().Name}");
                        // The saved instance state is always null here, so fragments never get
                        // back a state saved before.
                        View = OnCreateView(LayoutInflater.From(Activity), container, null);
                        if (View != null)
                        {
                            container?.AddView(View);
                            OnViewCreated(View, null);
                        }
                        OnActivityCreated(null);
                        break;
                    case 3: OnStart(); break;
                    case 4: OnResume(); break;
                }
            }
            while (State > target)
            {
                switch (State--)
                {
                    case 4: OnPause(); break;
                    case 3: OnStop(); break;
                    case 2:
                        OnDestroyView();
                        (View?.Parent as ViewGroup)?.RemoveView(View);
                        View = null;
                        break;
                    case 1:
                        OnDestroy();
                        OnDetach();
                        Activity = null;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Transactions run at once on commit; fragments follow the activity's state.
    /// </summary>
    public class FragmentManager : Java.Lang.Object
    {
        internal readonly List<Fragment> Added = new List<Fragment>();
        internal readonly FragmentActivity Activity;
        private readonly List<Fragment> active = new List<Fragment>();
        private readonly List<FragmentTransaction> backStack = new List<FragmentTransaction>();
        private int state;
        internal FragmentManager(FragmentActivity activity) => Activity = activity;
        public int BackStackEntryCount => backStack.Count;
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public Fragment FindFragmentByTag(string tag) =>
            Added.LastOrDefault(f => f.Tag == tag) ?? active.LastOrDefault(f => f.Tag == tag);

        /// <summary>
        /// Reverses the last back-stack transaction (at once, like PopBackStackImmediate).
        /// </summary>
        public void PopBackStack() => PopBackStackImmediate();

        public bool PopBackStackImmediate()
        {
            if (backStack.Count == 0)
                return false;
            var transaction = backStack[backStack.Count - 1];
            backStack.RemoveAt(backStack.Count - 1);
            transaction.Run(true);
            return true;
        }

        internal void PushBackStack(FragmentTransaction transaction) => backStack.Add(transaction);

        internal void Add(Fragment fragment, int containerId, string tag)
        {
            fragment.Manager = this;
            fragment.ContainerId = containerId;
            fragment.Tag = tag ?? fragment.Tag;
            if (!active.Contains(fragment))
                active.Add(fragment);
            Added.Add(fragment);
            fragment.MoveTo(state);
            if (fragment.HasOptionsMenu)
                Activity.InvalidateOptionsMenu();
        }

        // A fragment kept for the back stack only loses its view; otherwise it is destroyed.
        internal void Remove(Fragment fragment, bool keep)
        {
            Added.Remove(fragment);
            fragment.MoveTo(keep ? Math.Min(state, 1) : 0);
            if (!keep)
                active.Remove(fragment);
            if (fragment.HasOptionsMenu)
                Activity.InvalidateOptionsMenu();
        }

        internal void DispatchState(int newState)
        {
            state = newState;
            foreach (var fragment in active.ToList())
                fragment.MoveTo(Added.Contains(fragment) ? newState : Math.Min(newState, 1));
        }

        internal bool DispatchCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            var show = false;
            foreach (var fragment in Added.Where(f => f.HasOptionsMenu && f.State >= 2).ToList())
            {
                fragment.OnCreateOptionsMenu(menu, inflater);
                show = true;
            }
            return show;
        }

        internal bool DispatchOptionsItemSelected(IMenuItem item) =>
            Added.Where(f => f.HasOptionsMenu && f.State >= 2).ToList().Any(f => f.OnOptionsItemSelected(item));
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private sealed class Op
        {
            public bool Replace;
            public bool Remove;
            public bool Detach;
            public int ContainerId;
            public Fragment Fragment;
            public string Tag;
            public List<Fragment> Replaced = new List<Fragment>();
        }

        private readonly FragmentManager manager;
        private readonly List<Op> ops = new List<Op>();
        private bool addToBackStack;
        internal FragmentTransaction(FragmentManager manager) => this.manager = manager;

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag = null) =>
            With(new Op { ContainerId = containerViewId, Fragment = fragment, Tag = tag });

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag = null) =>
            With(new Op { Replace = true, ContainerId = containerViewId, Fragment = fragment, Tag = tag });

        public FragmentTransaction Remove(Fragment fragment) => With(new Op { Remove = true, Fragment = fragment });

        /// <summary>
        /// Detach keeps the fragment (and its state) but drops its view; Attach shows it again in its container.
        /// </summary>
        public FragmentTransaction Detach(Fragment fragment) => With(new Op { Remove = true, Detach = true, Fragment = fragment });

        public FragmentTransaction Attach(Fragment fragment) => With(new Op { ContainerId = fragment.ContainerId, Fragment = fragment, Tag = fragment.Tag });

        public FragmentTransaction AddToBackStack(string name)
        {
            addToBackStack = true;
            return this;
        }

        /// <summary>
        /// The animations are ignored; fragment changes are never animated here.
        /// </summary>
        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;

        private FragmentTransaction With(Op op)
        {
            ops.Add(op);
            return this;
        }

        /// <summary>
        /// Returns 0 in every case, where Android returns the back-stack entry's id, or a negative
        /// number when AddToBackStack was not called.
        /// </summary>
        public int Commit()
        {
            Run(false);
            if (addToBackStack)
                manager.PushBackStack(this);
            return 0;
        }

        public int CommitAllowingStateLoss() => Commit();

        internal void Run(bool pop)
        {
            foreach (var op in pop ? Enumerable.Reverse(ops) : ops)
            {
                if (pop)
                {
                    if (op.Remove)
                        manager.Add(op.Fragment, op.Fragment.ContainerId, op.Fragment.Tag);
                    else
                        manager.Remove(op.Fragment, false);
                    foreach (var fragment in op.Replaced)
                        manager.Add(fragment, fragment.ContainerId, fragment.Tag);
                    continue;
                }
                if (op.Remove)
                {
                    manager.Remove(op.Fragment, addToBackStack || op.Detach);
                    continue;
                }
                if (op.Replace)
                {
                    op.Replaced = manager.Added.Where(f => f.ContainerId == op.ContainerId && f != op.Fragment).ToList();
                    foreach (var fragment in op.Replaced)
                        manager.Remove(fragment, addToBackStack);
                }
                manager.Add(op.Fragment, op.ContainerId, op.Tag);
            }
        }
    }

    public class FragmentActivity : Android.App.Activity
    {
        public FragmentActivity() => SupportFragmentManager = new FragmentManager(this);

        public FragmentManager SupportFragmentManager { get; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SupportFragmentManager.DispatchState(2);
        }

        protected override void OnStart()
        {
            base.OnStart();
            SupportFragmentManager.DispatchState(3);
        }

        protected override void OnPostResume()
        {
            base.OnPostResume();
            SupportFragmentManager.DispatchState(4);
        }

        protected override void OnPause()
        {
            base.OnPause();
            SupportFragmentManager.DispatchState(3);
        }

        protected override void OnStop()
        {
            base.OnStop();
            SupportFragmentManager.DispatchState(2);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            SupportFragmentManager.DispatchState(0);
        }

        /// <summary>
        /// Pops the fragment back stack first; finishes when it is empty.
        /// </summary>
        public override void OnBackPressed()
        {
            if (!SupportFragmentManager.PopBackStackImmediate())
                base.OnBackPressed();
        }

        internal override bool DispatchCreateOptionsMenu(IMenu menu) => SupportFragmentManager.DispatchCreateOptionsMenu(menu, MenuInflater);
        internal override bool DispatchOptionsItemSelected(IMenuItem item) => SupportFragmentManager.DispatchOptionsItemSelected(item);
    }

    /// <summary>
    /// Only named by a using alias in the app; no pager runs here.
    /// </summary>
    public abstract class FragmentPagerAdapter : Java.Lang.Object
    {
        protected FragmentPagerAdapter(FragmentManager fm) { }
        public abstract Fragment GetItem(int position);
    }

    public class NotificationManagerCompat : Java.Lang.Object
    {
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

        /// <summary>
        /// No notifications are ever posted here, so there is nothing to cancel.
        /// </summary>
        public void CancelAll() { }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        /// <summary>
        /// No resource is looked up: any id gives a drawable that only holds it, where Android
        /// throws Resources.NotFoundException for an id it does not know.
        /// </summary>
        public static Drawable GetDrawable(Context context, int id) => new ResourceDrawable(id);
    }
}

namespace Android.Support.V4.View
{
    public static class ViewCompat
    {
        public static void SetBackground(Android.Views.View view, Drawable background) => view.Background = background;
    }
}

namespace Android.Support.V7.App
{
    using Android.Support.V4.App;
    using Toolbar = Android.Support.V7.Widget.Toolbar;

    public class AppCompatActivity : FragmentActivity
    {
        public ActionBar SupportActionBar { get; private set; }

        /// <summary>
        /// The toolbar itself is not used; a fresh action bar that only records the home-as-up flag
        /// stands for it.
        /// </summary>
        public void SetSupportActionBar(Toolbar toolbar) => SupportActionBar = toolbar == null ? null : new ActionBar();
        internal override bool HomeAsUp => SupportActionBar?.HomeAsUp == true;
    }

    public class ActionBar : Java.Lang.Object
    {
        internal bool HomeAsUp;
        internal ActionBar() { }
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => HomeAsUp = showHomeAsUp;
        /// <summary>
        /// The flag is ignored; no title is shown or hidden here.
        /// </summary>
        public void SetDisplayShowTitleEnabled(bool showTitle) { }
    }

    public static class AppCompatDelegate
    {
        public static bool CompatVectorFromResourcesEnabled { get; set; }
    }

    public class AlertDialog : Android.App.AlertDialog
    {
        public AlertDialog(Context context) : base(context) { }

        public new class Builder : Java.Lang.Object
        {
            private readonly Android.App.AlertDialog.Builder builder;

            public Builder(Context context) =>
                builder = new Android.App.AlertDialog.Builder(context) { Factory = c => new AlertDialog(c) };

            public Builder SetTitle(string title) => With(builder.SetTitle(title));
            public Builder SetMessage(string message) => With(builder.SetMessage(message));
            public Builder SetCancelable(bool cancelable) => With(builder.SetCancelable(cancelable));
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => With(builder.SetPositiveButton(text, handler));
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => With(builder.SetNegativeButton(text, handler));
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => With(builder.SetNeutralButton(text, handler));
            private Builder With(Android.App.AlertDialog.Builder _) => this;
            public AlertDialog Create() => (AlertDialog)builder.Create();
            public AlertDialog Show() => (AlertDialog)builder.Show();
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        /// <summary>
        /// The icon is ignored; no navigation icon is drawn.
        /// </summary>
        public void SetNavigationIcon(int resId) { }
    }

    /// <summary>
    /// Creates and binds a holder for every item (no recycling) and keeps the item views as its
    /// children, in order; Holders lists them for the device stand-in. As on Android, a new adapter
    /// or data set is laid out on the main looper's next turn, not at once.
    /// </summary>
    public class RecyclerView : ViewGroup
    {
        private readonly List<ViewHolder> holders = new List<ViewHolder>();
        private bool layoutRequested;
        private Adapter adapter;
        private LayoutManager layoutManager;
        public RecyclerView(Context context) : base(context) { }
        public IReadOnlyList<ViewHolder> Holders => holders;
        public Adapter GetAdapter() => adapter;

        public void SetAdapter(Adapter adapter)
        {
            this.adapter?.Views.Remove(this);
            this.adapter = adapter;
            adapter?.Views.Add(this);
            RequestLayout();
        }

        public LayoutManager GetLayoutManager() => layoutManager;
        /// <summary>
        /// The layout manager is only stored: items are placed as plain children in adapter order
        /// whatever manager is set.
        /// </summary>
        public void SetLayoutManager(LayoutManager layout) => layoutManager = layout;

        internal void RequestLayout()
        {
            if (layoutRequested)
                return;
            layoutRequested = true;
            new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() =>
            {
                layoutRequested = false;
                Rebuild();
            });
        }

        private void Rebuild()
        {
            foreach (var holder in holders)
                holder.Detached();
            RemoveAllViews();
            holders.Clear();
            for (var position = 0; adapter != null && position < adapter.ItemCount; position++)
            {
                var holder = adapter.OnCreateViewHolder(this, adapter.GetItemViewType(position));
                holder.Position = position;
                adapter.OnBindViewHolder(holder, position);
                holders.Add(holder);
                AddView(holder.ItemView);
                holder.Attached();
            }
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Views = new List<RecyclerView>();

            public abstract int ItemCount { get; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual int GetItemViewType(int position) => 0;

            public void NotifyDataSetChanged()
            {
                foreach (var view in Views.ToList())
                    view.RequestLayout();
            }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            internal int Position = -1;
            protected ViewHolder(Android.Views.View itemView) => ItemView = itemView ?? throw new ArgumentException("itemView may not be null");

            public Android.Views.View ItemView { get; }

            /// <summary>
            /// Both give the position bound at the last rebuild (-1 before any); on Android,
            /// AdapterPosition reads as -1 after NotifyDataSetChanged until the next layout pass,
            /// and the two can differ while changes are pending.
            /// </summary>
            public int LayoutPosition => Position;
            public int AdapterPosition => Position;
            internal virtual void Attached() { }
            internal virtual void Detached() { }
        }

        public abstract class LayoutManager : Java.Lang.Object { }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;
        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
        /// <summary>
        /// Orientation and reverse layout are ignored; the list is never laid out either way.
        /// </summary>
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { }
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        /// <summary>
        /// The span count is ignored, so no grid columns are formed.
        /// </summary>
        public GridLayoutManager(Context context, int spanCount) : base(context) { }
    }

    /// <summary>
    /// Nothing scrolls here, so no snap is ever asked for.
    /// </summary>
    public class LinearSnapHelper : Java.Lang.Object
    {
        public virtual void AttachToRecyclerView(RecyclerView recyclerView) { }
        public virtual int[] CalculateDistanceToFinalSnap(RecyclerView.LayoutManager layoutManager, Android.Views.View targetView) => new int[2];
    }

    /// <summary>
    /// Nothing is laid out here: every edge is 0.
    /// </summary>
    public class OrientationHelper : Java.Lang.Object
    {
        private OrientationHelper() { }
        public static OrientationHelper CreateHorizontalHelper(RecyclerView.LayoutManager layoutManager) => new OrientationHelper();
        public int StartAfterPadding => 0;
        public int GetDecoratedStart(Android.Views.View view) => 0;
    }
}

namespace Android.Support.Design.Widget
{
    public class TextInputLayout : LinearLayout
    {
        private string hint;
        private string error;
        private bool errorEnabled;
        public TextInputLayout(Context context) : base(context) { }

        public string Hint
        {
            get => hint;
            set => Set(ref hint, value);
        }

        public string Error
        {
            get => error;
            set => Set(ref error, value);
        }

        public bool ErrorEnabled
        {
            get => errorEnabled;
            set => Set(ref errorEnabled, value);
        }
    }

    public class TextInputEditText : EditText
    {
        public TextInputEditText(Context context) : base(context) { }
    }
}
