// Stands in for Android.App: Application, Activity and its lifecycle, dialogs; Host is the device stand-in's view of it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    /// <summary>
    /// No activities are discovered by this attribute in this stub; Host only reads
    /// ActivityAttribute from types it launches.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }

        public bool NoHistory { get; set; }

        public string Theme { get; set; }

        public Type ParentActivity { get; set; }

        public LaunchMode LaunchMode { get; set; }

        /// <summary>
        /// Neither TaskAffinity nor Theme has any effect in this stub. Host keeps one activity
        /// stack and draws nothing, whereas Android can place the activity in another task and
        /// styles it with the theme.
        /// </summary>
        public string TaskAffinity { get; set; }
    }

    public class Application : ContextWrapper
    {
        private static Application current;
        internal readonly List<IActivityLifecycleCallbacks> Callbacks = new List<IActivityLifecycleCallbacks>();
        public Application() => current = this;
        /// <summary>
        /// Both arguments are ignored in this stub; in Xamarin.Android this constructor ties the
        /// managed object to an existing Java instance.
        /// </summary>
        public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : this() { }

        /// <summary>
        /// The application most recently created (one is made if none was).
        /// </summary>
        public static Context Context => current ?? new Application();
        internal static Application Current => (Application)Context;
        public override Context ApplicationContext => this;
        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
        public virtual void OnTrimMemory(TrimMemory level) { }
        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Add(callback);
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Remove(callback);

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityStarted(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityStopped(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityDestroyed(Activity activity);
        }
    }

    /// <summary>
    /// Lifecycle states run by Host: 0 new, 1 created, 2 started, 3 resumed, -1 destroyed.
    /// </summary>
    public class Activity : ContextWrapper
    {
        internal int State;
        internal bool Stopped;
        private bool menuInvalidated;
        public Activity() => Window = new Window(this);

        public Intent Intent { get; set; }

        public Window Window { get; }

        public bool IsFinishing { get; private set; }

        /// <summary>
        /// This value is only stored in this stub. On Android, setting it changes the screen
        /// orientation and can cause a configuration change that recreates the activity.
        /// </summary>
        public ScreenOrientation RequestedOrientation { get; set; }

        public Application Application => Application.Current;
        public override Context ApplicationContext => Application;
        public MenuInflater MenuInflater => new MenuInflater(this);
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        /// <summary>
        /// The options menu as last built (after resume and after InvalidateOptionsMenu); null when
        /// there is none. Items are picked with OnMenuItemSelected.
        /// </summary>
        public IMenu OptionsMenu { get; private set; }

        private ViewGroup Content => (ViewGroup)Window.DecorView;

        public void SetContentView(int layoutResID)
        {
            Content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Content, true);
        }

        public void SetContentView(View view)
        {
            Content.RemoveAllViews();
            Content.AddView(view);
        }

        public View FindViewById(int id) => Content.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        private void Dispatch(Action<Application.IActivityLifecycleCallbacks> call)
        {
            foreach (var callback in Application.Callbacks.ToList())
                call(callback);
        }

        protected virtual void OnCreate(Bundle savedInstanceState) => Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        protected virtual void OnRestart() { }
        protected virtual void OnStart() => Dispatch(c => c.OnActivityStarted(this));
        protected virtual void OnResume() => Dispatch(c => c.OnActivityResumed(this));
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() => Dispatch(c => c.OnActivityPaused(this));
        protected virtual void OnStop() => Dispatch(c => c.OnActivityStopped(this));
        protected virtual void OnDestroy() => Dispatch(c => c.OnActivityDestroyed(this));
        protected virtual void OnNewIntent(Intent intent) { }

        internal void Step(int target)
        {
            switch (target)
            {
                // Step always passes null as the saved state in this stub. Android passes the
                // saved Bundle when it recreates an activity.
                case 1: OnCreate(null); break;
                case 2:
                    if (Stopped)
                        OnRestart();
                    OnStart();
                    break;
                case 3:
                    OnResume();
                    OnPostResume();
                    break;
                case -3: OnPause(); break;
                case -2:
                    OnStop();
                    Stopped = true;
                    break;
                case -1: OnDestroy(); break;
            }
        }

        internal void NewIntent(Intent intent) => OnNewIntent(intent);

        /// <summary>
        /// Finishing happens on the main looper: the activity below resumes, then this one is destroyed.
        /// </summary>
        public virtual void Finish()
        {
            IsFinishing = true;
            new Handler(Looper.MainLooper).Post(() => Host.Remove(this));
        }

        public virtual void OnBackPressed() => Finish();
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        /// <summary>
        /// The activity's handler first, then its fragments'; an unhandled up (home) goes to the
        /// ParentActivity when the action bar shows the up arrow.
        /// </summary>
        public virtual bool OnMenuItemSelected(int featureId, IMenuItem item)
        {
            if (OnOptionsItemSelected(item) || DispatchOptionsItemSelected(item))
                return true;
            if (item.ItemId != Android.Resource.Id.Home || !HomeAsUp)
                return false;
            var parent = GetType().GetCustomAttribute<ActivityAttribute>(false)?.ParentActivity;
            if (parent == null)
                return false;
            StartActivity(new Intent(this, parent).AddFlags(ActivityFlags.ClearTop));
            Finish();
            return true;
        }

        internal virtual bool HomeAsUp => false;
        internal virtual bool DispatchOptionsItemSelected(IMenuItem item) => false;
        internal virtual bool DispatchCreateOptionsMenu(IMenu menu) => false;

        public virtual void InvalidateOptionsMenu()
        {
            if (menuInvalidated)
                return;
            menuInvalidated = true;
            new Handler(Looper.MainLooper).Post(() =>
            {
                menuInvalidated = false;
                if (State == 3)
                    BuildOptionsMenu();
            });
        }

        internal void BuildOptionsMenu()
        {
            var menu = new Menu();
            var show = OnCreateOptionsMenu(menu);
            show |= DispatchCreateOptionsMenu(menu);
            OptionsMenu = show && OnPrepareOptionsMenu(menu) ? menu : null;
        }
    }

    /// <summary>
    /// The state the device stand-in reads and drives: the activity stack (bottom first, top is
    /// the current screen), the showing dialogs, the intents sent to other apps.
    /// </summary>
    public static class Host
    {
        private static readonly List<Activity> stack = new List<Activity>();
        private static readonly List<Intent> outside = new List<Intent>();
        public static IReadOnlyList<Activity> Activities => stack;
        public static Activity Current => stack.LastOrDefault();
        public static IReadOnlyList<Intent> OutsideIntents => outside;
        public static IReadOnlyList<Dialog> Dialogs => Dialog.Showing;

        /// <summary>
        /// The back key: cancels the top dialog if it is cancelable (a non-cancelable one stays),
        /// else the current activity's OnBackPressed.
        /// </summary>
        public static void Back()
        {
            var dialog = Dialog.Showing.LastOrDefault();
            if (dialog != null)
            {
                if (dialog.Cancelable)
                    dialog.Cancel();
                return;
            }
            Current?.OnBackPressed();
        }

        /// <summary>
        /// The action bar's up arrow: the home item through OnMenuItemSelected.
        /// </summary>
        public static bool Up() => Current?.OnMenuItemSelected(0, new MenuItem(Android.Resource.Id.Home, "Up")) == true;

        internal static void StartActivity(Intent intent)
        {
            var type = intent.Component?.ActivityType ?? (intent.Component == null ? null : AppActivity(intent.Component.ClassName));
            // In this stub only an explicit WhatsApp intent throws. Any other intent that finds no
            // app activity, whether implicit or for another package, is recorded in
            // OutsideIntents. Android instead resolves implicit intents against all installed
            // apps, this one included, and throws ActivityNotFoundException when nothing can
            // handle one.
            if (type == null && intent.Component?.PackageName == "com.whatsapp")
                throw new ActivityNotFoundException($"Unable to find explicit activity class {{{intent.Component.PackageName}/{intent.Component.ClassName}}}; have you declared this activity in your AndroidManifest.xml?");
            new Handler(Looper.MainLooper).Post(() =>
            {
                if (type == null)
                    outside.Add(intent);
                else
                    Launch(type, intent);
            });
        }

        private static Type AppActivity(string className) =>
            AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(className))
                .FirstOrDefault(t => t != null && typeof(Activity).IsAssignableFrom(t));

        private static void MoveTo(Activity activity, int target)
        {
            while (activity.State < target && activity.State >= 0)
            {
                if (activity.State == 0)
                    activity.Attach(Application.Context);
                activity.Step(++activity.State);
                if (activity.State == 3)
                    activity.BuildOptionsMenu();
            }
            while (activity.State > target && activity.State > 0)
            {
                activity.Step(-activity.State);
                activity.State = activity.State == 1 ? -1 : activity.State - 1;
                if (activity.State < 0)
                {
                    // This stub dismisses an owned dialog silently when its activity is destroyed,
                    // whereas Android reports a dialog still showing at that point as a leaked
                    // window.
                    foreach (var dialog in Dialog.Showing.Where(d => d.Context == activity).ToList())
                        dialog.Dismiss();
                }
            }
            if (target < 0)
                activity.State = -1;
        }

        private static void Launch(Type type, Intent intent)
        {
            var attribute = type.GetCustomAttribute<ActivityAttribute>(false);
            var top = Current;
            // NewTask on its own changes nothing in this stub, because there is a single task; on
            // Android it can start the activity in another task.
            var clearTask = intent.Flags.HasFlag(ActivityFlags.ClearTask) && intent.Flags.HasFlag(ActivityFlags.NewTask);
            Activity existing = null;
            if (!clearTask && (attribute?.LaunchMode == LaunchMode.SingleTask || intent.Flags.HasFlag(ActivityFlags.ClearTop)))
                existing = stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
            else if (!clearTask && (attribute?.LaunchMode == LaunchMode.SingleTop || intent.Flags.HasFlag(ActivityFlags.SingleTop)) && top?.GetType() == type)
                existing = top;

            // Without SingleTask/SingleTop, clear-top recreates the instance it clears down to.
            var recreate = existing != null && attribute?.LaunchMode != LaunchMode.SingleTask && attribute?.LaunchMode != LaunchMode.SingleTop
                           && !intent.Flags.HasFlag(ActivityFlags.SingleTop);
            var gone = existing == null ? new List<Activity>() : stack.Skip(stack.IndexOf(existing) + (recreate ? 0 : 1)).ToList();
            if (clearTask)
                gone = stack.ToList();

            if (top != null)
                MoveTo(top, 2);
            stack.RemoveAll(gone.Contains);
            if (existing != null && !recreate)
            {
                existing.NewIntent(intent);
                MoveTo(existing, 3);
            }
            else
            {
                var activity = (Activity)Activator.CreateInstance(type);
                activity.Intent = intent;
                stack.Add(activity);
                MoveTo(activity, 1);
                if (!activity.IsFinishing)
                    MoveTo(activity, 3);
            }

            foreach (var activity in Enumerable.Reverse(gone))
                MoveTo(activity, -1);
            if (top != null && !gone.Contains(top) && top != Current)
            {
                MoveTo(top, 1);
                if (top.GetType().GetCustomAttribute<ActivityAttribute>(false)?.NoHistory == true)
                    Remove(top);
            }
        }

        internal static void Remove(Activity activity)
        {
            if (!stack.Contains(activity))
                return;
            var wasTop = activity == Current;
            MoveTo(activity, Math.Min(activity.State, 2));
            stack.Remove(activity);
            if (wasTop && Current != null && !Current.IsFinishing)
                MoveTo(Current, 3);
            MoveTo(activity, -1);
        }
    }

    public class Dialog : Java.Lang.Object
    {
        private static readonly List<Dialog> showing = new List<Dialog>();
        public Dialog(Context context) => Context = context;

        /// <summary>
        /// The dialogs showing, the top one last.
        /// </summary>
        public static IReadOnlyList<Dialog> Showing => showing;

        /// <summary>
        /// Raised for every dialog that is shown, so the device stand-in can tell of short-lived ones.
        /// </summary>
        public static event EventHandler Shown;

        public Context Context { get; }

        public bool IsShowing => showing.Contains(this);
        public bool Cancelable { get; private set; } = true;

        /// <summary>
        /// The view given to SetContentView (a progress HUD's message, say).
        /// </summary>
        public View ContentView { get; private set; }

        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;
        public void SetContentView(View view) => ContentView = view;
        public void SetCancelable(bool flag) => Cancelable = flag;

        public virtual void Show()
        {
            if (!IsShowing)
                showing.Add(this);
            Shown?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Dismiss()
        {
            if (showing.Remove(this))
                DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }
    }

    public class AlertDialog : Dialog
    {
        private readonly List<DialogButton> buttons = new List<DialogButton>();
        public AlertDialog(Context context) : base(context) { }

        public string Title { get; private set; }

        public string Message { get; private set; }

        /// <summary>
        /// In the order they were set; Which is -1 positive, -2 negative, -3 neutral.
        /// </summary>
        public IReadOnlyList<DialogButton> Buttons => buttons;

        /// <summary>
        /// Presses the button with this label: its handler runs with its Which, then the dialog is dismissed.
        /// </summary>
        public void PressButton(string label)
        {
            var button = buttons.FirstOrDefault(b => b.Label == label)
                ?? throw new InvalidOperationException($"The dialog '{Title}' has no button '{label}'");
            button.Handler?.Invoke(this, new DialogClickEventArgs(button.Which));
            Dismiss();
        }

        public class DialogButton
        {
            internal DialogButton(string label, int which, EventHandler<DialogClickEventArgs> handler)
            {
                Label = label;
                Which = which;
                Handler = handler;
            }

            public string Label { get; }

            public int Which { get; }

            internal EventHandler<DialogClickEventArgs> Handler { get; }
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Context context;
            private readonly List<DialogButton> buttons = new List<DialogButton>();
            private string title;
            private string message;
            private bool cancelable = true;
            internal Func<Context, AlertDialog> Factory = c => new AlertDialog(c);
            public Builder(Context context) => this.context = context;

            public Builder SetTitle(string title)
            {
                this.title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                this.message = message;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                this.cancelable = cancelable;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(text, -1, handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(text, -2, handler);
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(text, -3, handler);

            private Builder Button(string text, int which, EventHandler<DialogClickEventArgs> handler)
            {
                buttons.RemoveAll(b => b.Which == which);
                buttons.Add(new DialogButton(text, which, handler));
                return this;
            }

            public AlertDialog Create()
            {
                var dialog = Factory(context);
                dialog.Title = title;
                dialog.Message = message;
                dialog.buttons.AddRange(buttons);
                dialog.SetCancelable(cancelable);
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }
}
