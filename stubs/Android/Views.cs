// Stands in for Android.Views (View, ViewGroup, LayoutInflater, menus, Window) and ReactiveUI.Events' Events() for views.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Widget;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public interface IViewParent { }

    /// <summary>
    /// A plain object: no drawing or measuring. Properties the app observes or binds raise
    /// PropertyChanged.
    /// </summary>
    public class View : Java.Lang.Object, INotifyPropertyChanged
    {
        public const int NoId = -1;
        private ViewStates visibility;
        private bool enabled = true;
        public View(Context context) => Context = context;

        public Context Context { get; }

        public int Id { get; set; } = NoId;

        public IViewParent Parent { get; internal set; }

        public ViewStates Visibility
        {
            get => visibility;
            set => Set(ref visibility, value);
        }

        public bool Enabled
        {
            get => enabled;
            set => Set(ref enabled, value);
        }

        public bool Activated { get; set; }

        /// <summary>
        /// True when this view and every parent are visible.
        /// </summary>
        public bool IsShown => Visibility == ViewStates.Visible && (!(Parent is View parent) || parent.IsShown);

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public Drawable Background { get; set; }

        public void SetBackgroundDrawable(Drawable background) => Background = background;

        public Java.Lang.Object Tag { get; set; }

        public event EventHandler Click;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Runs the click handlers (even when disabled, as on Android; a tap should check Enabled).
        /// </summary>
        public virtual bool PerformClick()
        {
            if (Click == null)
                return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        public View FindViewById(int id) => Find(id);
        public T FindViewById<T>(int id) where T : View => (T)Find(id);
        internal virtual View Find(int id) => Id == id ? this : null;

        protected void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            OnPropertyChanged(name);
        }

        protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    public class ViewGroup : View, IViewParent
    {
        private readonly List<View> children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        public void AddView(View child) => AddView(child, child.LayoutParameters ?? CreateLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent));

        public void AddView(View child, LayoutParams parameters)
        {
            if (child.Parent != null)
                throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.LayoutParameters = parameters;
            child.Parent = this;
            children.Add(child);
        }

        public void RemoveView(View view)
        {
            if (children.Remove(view))
                view.Parent = null;
        }

        public void RemoveAllViews()
        {
            foreach (var child in children)
                child.Parent = null;
            children.Clear();
        }

        internal override View Find(int id) => Id == id ? this : children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);
        /// <summary>
        /// Android's base ViewGroup makes plain LayoutParams for a child, but this stub always
        /// makes MarginLayoutParams, so code that casts a child's parameters to MarginLayoutParams
        /// works here even where it would fail on Android.
        /// </summary>
        internal virtual LayoutParams CreateLayoutParams(int width, int height) => new MarginLayoutParams(width, height);

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }

            public int LeftMargin { get; set; }

            public int TopMargin { get; set; }

            public int RightMargin { get; set; }

            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }

    public class Window : Java.Lang.Object
    {
        /// <summary>
        /// Here the root view itself carries the id android.R.id.content. On Android, that id
        /// belongs to a frame inside the decor view, not to the decor view.
        /// </summary>
        internal Window(Context context) => DecorView = new FrameLayout(context) { Id = Android.Resource.Id.Content };

        /// <summary>
        /// The root of the activity's views (id android.R.id.content); SetContentView fills it.
        /// </summary>
        public View DecorView { get; }
    }

    /// <summary>
    /// Builds views from Resources/layout/NAME.xml beside the app. Element names: a plain name is
    /// looked up in Android.Widget, Android.Views, Android.Webkit; a dotted name matches a View type's
    /// full C# name ignoring case (android.support.v7.widget.RecyclerView). Attributes read:
    /// id, text, hint, visibility, enabled, checked, max, progress, layout_width, layout_height.
    /// </summary>
    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        private static readonly ConcurrentDictionary<string, Type> types = new ConcurrentDictionary<string, Type>();
        private LayoutInflater(Context context) => Context = context;

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var name = ResourceTable.EntryName(resource, "layout");
            var element = XDocument.Load(ResourceTable.File("layout", name)).Root;
            var view = Create(element, "layout/" + name);
            if (root == null)
                return view;
            // Only layout_width and layout_height are read for the root's parameters. Margins and
            // other layout attributes on the element are dropped, whereas Android builds the
            // parameters from all of the element's layout attributes.
            var parameters = root.CreateLayoutParams(Size(element, "layout_width"), Size(element, "layout_height"));
            if (!attachToRoot)
            {
                view.LayoutParameters = parameters;
                return view;
            }
            root.AddView(view, parameters);
            return root;
        }

        private View Create(XElement element, string where)
        {
            var name = element.Name.LocalName;
            var type = types.GetOrAdd(name, ViewType)
                ?? throw new InvalidOperationException($"{where}: unknown view element <{name}>");
            var view = (View)Activator.CreateInstance(type, Context);
            string Attribute(string attribute) => ResourceTable.Resolve((string)element.Attribute(android + attribute));

            if ((string)element.Attribute(android + "id") is string id)
                view.Id = ResourceTable.Id(id, where);
            if (Attribute("visibility") is string visibility)
                view.Visibility = (ViewStates)Enum.Parse(typeof(ViewStates), visibility, true);
            if (Attribute("enabled") is string enabled)
                view.Enabled = bool.Parse(enabled);
            if (view is TextView textView)
            {
                textView.Text = Attribute("text");
                textView.Hint = Attribute("hint");
            }
            if (view is CompoundButton compoundButton && Attribute("checked") is string isChecked)
                compoundButton.Checked = bool.Parse(isChecked);
            if (view is Android.Support.Design.Widget.TextInputLayout inputLayout)
                inputLayout.Hint = Attribute("hint");
            if (view is ProgressBar progressBar)
            {
                progressBar.Max = int.Parse(Attribute("max") ?? "100");
                progressBar.Progress = int.Parse(Attribute("progress") ?? "0");
            }

            // A requestFocus element is skipped and gives no focus, whereas Android requests focus
            // for the enclosing view. Tags such as include, merge or fragment are not handled and
            // fail as unknown view elements.
            foreach (var child in element.Elements().Where(e => e.Name.LocalName != "requestFocus"))
            {
                if (!(view is ViewGroup group))
                    throw new InvalidOperationException($"{where}: <{name}> is not a view group and cannot hold <{child.Name.LocalName}>");
                group.AddView(Create(child, where), group.CreateLayoutParams(Size(child, "layout_width"), Size(child, "layout_height")));
            }
            return view;
        }

        private static Type ViewType(string name)
        {
            IEnumerable<Type> candidates = name.Contains('.')
                ? AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types).Where(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase))
                : new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }.Select(ns => typeof(View).Assembly.GetType(ns + name));
            return candidates.FirstOrDefault(t => t != null && typeof(View).IsAssignableFrom(t) && !t.IsAbstract);
        }

        private static IEnumerable<Type> Types(System.Reflection.Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        // match_parent = -1, wrap_content = -2, "48dp" = 48 (no density here).
        private static int Size(XElement element, string attribute)
        {
            var value = ResourceTable.Resolve((string)element.Attribute(android + attribute)) ?? "wrap_content";
            if (value == "match_parent" || value == "fill_parent")
                return ViewGroup.LayoutParams.MatchParent;
            if (value == "wrap_content")
                return ViewGroup.LayoutParams.WrapContent;
            var match = Regex.Match(value, @"^(-?[0-9.]+)(dp|dip|sp|px)?$");
            return match.Success
                ? (int)double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture)
                : throw new InvalidOperationException($"Cannot read the size {attribute}=\"{value}\"");
        }
    }

    public interface IMenu
    {
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        int Size();
    }

    public interface IMenuItem
    {
        int ItemId { get; }

        Java.Lang.ICharSequence TitleFormatted { get; }
    }

    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        internal readonly List<IMenuItem> Items = new List<IMenuItem>();
        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
        public IMenuItem GetItem(int index) => Items[index];
        public int Size() => Items.Count;
    }

    internal sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int id, string title)
        {
            ItemId = id;
            TitleFormatted = new Java.Lang.String(title);
        }

        public int ItemId { get; }

        public Java.Lang.ICharSequence TitleFormatted { get; }
    }

    /// <summary>
    /// Reads Resources/menu/NAME.xml: each item's id and title.
    /// </summary>
    public class MenuInflater : Java.Lang.Object
    {
        private static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        public MenuInflater(Context context) { }

        public void Inflate(int menuRes, IMenu menu)
        {
            var name = ResourceTable.EntryName(menuRes, "menu");
            // Only top-level item elements are read, and only their id and title. Items inside
            // group elements, submenus, and attributes such as icon or showAsAction are ignored,
            // unlike Android's menu inflater. The menu must be this stub's own Menu class or the
            // cast throws.
            foreach (var item in XDocument.Load(ResourceTable.File("menu", name)).Root.Elements("item"))
            {
                ((Menu)menu).Items.Add(new MenuItem(ResourceTable.Id((string)item.Attribute(android + "id"), "menu/" + name),
                                                    ResourceTable.Resolve((string)item.Attribute(android + "title"))));
            }
        }
    }

    /// <summary>
    /// ReactiveUI.Events' view events: view.Events().Click.
    /// </summary>
    public static class EventsMixin
    {
        public static RxViewEvents Events(this View item) => new RxViewEvents(item);
    }

    public class RxViewEvents
    {
        private readonly View data;
        public RxViewEvents(View data) => this.data = data;

        public IObservable<EventArgs> Click =>
            Observable.FromEvent<EventHandler, EventArgs>(h => (sender, e) => h(e), h => data.Click += h, h => data.Click -= h);
    }
}
