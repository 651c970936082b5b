// Stands in for Android.Content (Context, Intent, SharedPreferences), Android.Content.PM/Res and Android.Net.Uri.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.OS;
using Newtonsoft.Json.Linq;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual string PackageName => Res.ResourceTable.PackageName;
        public virtual Res.Resources Resources => Res.Resources.Instance;

        /// <summary>
        /// An app activity is started on the main looper; an intent for another app is recorded in
        /// Host.OutsideIntents; WhatsApp counts as not installed.
        /// </summary>
        public virtual void StartActivity(Intent intent) => Android.App.Host.StartActivity(intent);

        /// <summary>
        /// Values persist to shared_prefs/NAME.json in the app-data folder.
        /// </summary>
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => new FileSharedPreferences(name);
    }

    /// <summary>
    /// This stub does not pass calls on to BaseContext, whereas Android's ContextWrapper forwards
    /// its Context calls to the base context.
    /// </summary>
    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
        public ContextWrapper(Context @base) => BaseContext = @base;

        public Context BaseContext { get; private set; }

        protected virtual void AttachBaseContext(Context @base) => BaseContext = @base;
        internal void Attach(Context @base) => AttachBaseContext(@base);
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTask = 0x8000,
        ClearTop = 0x4000000,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
    }

    public enum FileCreationMode
    {
        Private = 0,
    }

    public enum TrimMemory
    {
        UiHidden = 20,
        Background = 40,
        Moderate = 60,
        Complete = 80,
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) => Which = which;

        public int Which { get; }
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        /// <summary>
        /// In this stub ClassName is the .NET full type name; in Xamarin.Android it is the Java
        /// name of the type's callable wrapper.
        /// </summary>
        public ComponentName(Context pkg, Type cls) : this(pkg?.PackageName, cls.FullName) => ActivityType = cls;

        public string PackageName { get; }

        public string ClassName { get; }

        internal Type ActivityType { get; }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        private readonly Bundle extras = new Bundle();
        public Intent() { }
        public Intent(string action) => Action = action;
        public Intent(string action, Android.Net.Uri uri) : this(action) => Data = uri;
        public Intent(Context packageContext, System.Type type) => Component = new ComponentName(packageContext, type);

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string Type { get; set; }

        public ActivityFlags Flags { get; set; }

        public ComponentName Component { get; set; }

        /// <summary>
        /// In this stub Extras is never null and is the intent's own bundle, so changes made
        /// through it show in the intent. Android returns null when there are no extras and a copy
        /// otherwise.
        /// </summary>
        public Bundle Extras => extras;

        /// <summary>
        /// This stub keeps Data, whereas Android's SetType clears any data set before it
        /// (SetDataAndType sets both).
        /// </summary>
        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetComponent(ComponentName component)
        {
            Component = component;
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, string[] value) => Put(name, value);

        private Intent Put(string name, object value)
        {
            extras.Put(name, value);
            return this;
        }

        public string GetStringExtra(string name) => extras.GetString(name);
        public bool GetBooleanExtra(string name, bool defaultValue) => extras.GetBoolean(name, defaultValue);
        public void RemoveExtra(string name) => extras.Remove(name);

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).Put(ExtraIntent, target).Put(ExtraTitle, title);

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add("act=" + Action);
            if (Data != null) parts.Add("dat=" + Data);
            if (Type != null) parts.Add("typ=" + Type);
            if (Flags != 0) parts.Add("flg=" + Flags);
            if (Component != null) parts.Add("cmp=" + Component.PackageName + "/" + Component.ClassName);
            if (extras.Size() > 0) parts.Add("extras=" + extras);
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }

    public interface ISharedPreferences
    {
        bool GetBoolean(string key, bool defValue);

        float GetFloat(string key, float defValue);

        int GetInt(string key, int defValue);

        long GetLong(string key, long defValue);

        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
        void Apply();
    }

    /// <summary>
    /// Reads the file on every get, so any instance (and a restarted app) sees the last commit.
    /// </summary>
    internal sealed class FileSharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private static readonly object gate = new object();
        private readonly string path;

        public FileSharedPreferences(string name) =>
            path = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "shared_prefs", name + ".json");

        private JObject Read()
        {
            lock (gate)
                return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
        }

        /// <summary>
        /// In this stub a stored value of another JSON type gives defValue, and a float read also
        /// accepts a whole number. Android throws ClassCastException when the stored type does not
        /// match the getter.
        /// </summary>
        private T Get<T>(string key, T defValue, params JTokenType[] types) =>
            Read()[key] is JValue value && types.Contains(value.Type) ? value.ToObject<T>() : defValue;

        public bool GetBoolean(string key, bool defValue) => Get(key, defValue, JTokenType.Boolean);
        public float GetFloat(string key, float defValue) => Get(key, defValue, JTokenType.Float, JTokenType.Integer);
        public int GetInt(string key, int defValue) => Get(key, defValue, JTokenType.Integer);
        public long GetLong(string key, long defValue) => Get(key, defValue, JTokenType.Integer);
        public string GetString(string key, string defValue) => Get(key, defValue, JTokenType.String);
        public ISharedPreferencesEditor Edit() => new Editor(this);

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly FileSharedPreferences preferences;
            private readonly Dictionary<string, JValue> changes = new Dictionary<string, JValue>();
            public Editor(FileSharedPreferences preferences) => this.preferences = preferences;

            private ISharedPreferencesEditor Put(string key, JValue value)
            {
                changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, new JValue(value));
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, new JValue(value));
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, new JValue(value));
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, new JValue(value));

            // A null string removes the key, as on Android.
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value == null ? null : new JValue(value));
            public ISharedPreferencesEditor Remove(string key) => Put(key, null);

            public bool Commit()
            {
                lock (gate)
                {
                    var values = preferences.Read();
                    foreach (var change in changes)
                    {
                        if (change.Value == null)
                            values.Remove(change.Key);
                        else
                            values[change.Key] = change.Value;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(preferences.path));
                    File.WriteAllText(preferences.path, values.ToString());
                }
                return true;
            }

            /// <summary>
            /// This stub writes to the file synchronously before returning. Android's Apply updates
            /// the in-memory values at once and writes the file in the background.
            /// </summary>
            public void Apply() => Commit();
        }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        SingleTop = 1,
        SingleTask = 2,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Portrait = 1,
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static Resources Instance { get; } = new Resources();

        /// <summary>
        /// The resource's name, e.g. "TitleTextView" for an id; "home" for android.R.id.home.
        /// </summary>
        public string GetResourceEntryName(int resid) =>
            ResourceTable.Entry(resid)?.Name ?? throw new InvalidOperationException($"No resource with id 0x{resid:x8} in the app's Resource class");

        /// <summary>
        /// In this stub defPackage is ignored and name must be the bare entry name. Android also
        /// accepts a full "package:type/entry" name. An unknown name gives 0, as on Android.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage) => ResourceTable.Find(defType, name) ?? 0;
    }

    /// <summary>
    /// The app's resources: ids from the Resource class its ResourceDesigner attribute names, files
    /// and values from the Resources folder copied beside the app (AppContext.BaseDirectory).
    /// </summary>
    internal static class ResourceTable
    {
        internal sealed class Item
        {
            public string Type;
            public string Name;
        }

        private static readonly object gate = new object();
        private static Dictionary<int, Item> byId;
        private static Dictionary<string, int> byName;
        private static Dictionary<string, string> values;
        private static string packageName;

        private static readonly Dictionary<string, string> kinds = new Dictionary<string, string>
        {
            ["Animation"] = "anim", ["Attribute"] = "attr", ["Dimension"] = "dimen", ["Boolean"] = "bool",
        };

        public static string Directory => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static string PackageName
        {
            get
            {
                if (packageName == null)
                {
                    var manifest = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
                    packageName = System.IO.File.Exists(manifest) ? (string)XDocument.Load(manifest).Root.Attribute("package") ?? "" : "";
                }
                return packageName;
            }
        }

        private static void Load()
        {
            lock (gate)
            {
                if (byId != null)
                    return;
                var ids = new Dictionary<int, Item>();
                var names = new Dictionary<string, int>();
                void Add(string type, string name, int id)
                {
                    ids[id] = new Item { Type = type, Name = name };
                    names[type + "/" + name] = id;
                }
                Add("id", "content", Android.Resource.Id.Content);
                Add("id", "home", Android.Resource.Id.Home);

                var designer = AppDomain.CurrentDomain.GetAssemblies()
                    .Select(a => (Assembly: a, Attribute: a.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>()))
                    .FirstOrDefault(a => a.Attribute?.IsApplication == true);
                var resource = designer.Assembly?.GetType(designer.Attribute.FullName)
                    ?? throw new InvalidOperationException("No loaded assembly carries [assembly: ResourceDesigner(..., IsApplication = true)] naming its Resource class");
                foreach (var kind in resource.GetNestedTypes())
                {
                    var type = kinds.TryGetValue(kind.Name, out var t) ? t : kind.Name.ToLowerInvariant();
                    foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                        Add(type, field.Name, (int)field.GetValue(null));
                }

                var texts = new Dictionary<string, string>();
                var folder = Path.Combine(Directory, "values");
                if (System.IO.Directory.Exists(folder))
                {
                    foreach (var file in System.IO.Directory.GetFiles(folder, "*.xml"))
                    {
                        foreach (var element in XDocument.Load(file).Root.Elements().Where(e => e.Attribute("name") != null))
                        {
                            var type = element.Name.LocalName == "item" ? (string)element.Attribute("type") : element.Name.LocalName;
                            texts[type + "/" + (string)element.Attribute("name")] = element.Value;
                        }
                    }
                }
                values = texts;
                byName = names;
                byId = ids;
            }
        }

        public static Item Entry(int id)
        {
            Load();
            return byId.TryGetValue(id, out var item) ? item : null;
        }

        public static int? Find(string type, string name)
        {
            Load();
            return byName.TryGetValue(type + "/" + name, out var id) ? id : (int?)null;
        }

        /// <summary>
        /// The name of a resource of the given type, e.g. the layout's file name; fails loudly.
        /// </summary>
        public static string EntryName(int id, string type)
        {
            var item = Entry(id);
            if (item == null || item.Type != type)
                throw new InvalidOperationException($"No {type} with id 0x{id:x8} in the app's Resource class");
            return item.Name;
        }

        /// <summary>
        /// A file of the app's Resources folder, e.g. ("layout", "MenuActivity") → layout/MenuActivity.xml.
        /// </summary>
        public static string File(string folder, string name)
        {
            var path = Path.Combine(Directory, folder, name + ".xml");
            if (!System.IO.File.Exists(path))
                throw new FileNotFoundException($"The {folder} resource '{name}' has no file {path}", path);
            return path;
        }

        public static string Value(string type, string name)
        {
            Load();
            return values.TryGetValue(type + "/" + name, out var value)
                ? Resolve(value)
                : throw new InvalidOperationException($"No {type} '{name}' in Resources/values");
        }

        /// <summary>
        /// "@string/x", "@dimen/x"... become their value; anything else is literal.
        /// </summary>
        public static string Resolve(string value)
        {
            if (value == null || !value.StartsWith("@") || value.StartsWith("@+") || value.Contains(':'))
                return value;
            var parts = value.Substring(1).Split('/');
            return parts.Length == 2 ? Value(parts[0], parts[1]) : value;
        }

        /// <summary>
        /// "@+id/name", "@id/name" or "@android:id/name" → the id; a name Resource.Id lacks fails loudly.
        /// </summary>
        public static int Id(string reference, string where)
        {
            var name = reference.Substring(reference.IndexOf('/') + 1);
            return Find("id", name) ?? throw new InvalidOperationException($"{where}: id '{reference}' is not in the app's Resource.Id");
        }
    }
}

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object
    {
        /// <summary>
        /// This stub keeps the string exactly as given and offers only ToString, whereas Android's
        /// Uri also parses it into scheme, host, path and query.
        /// </summary>
        public static Uri Parse(string uriString) => new StringUri(uriString);

        private sealed class StringUri : Uri
        {
            private readonly string value;
            public StringUri(string value) => this.value = value;
            public override string ToString() => value;
        }
    }
}
