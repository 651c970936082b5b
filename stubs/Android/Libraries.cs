// Stands in for Calligraphy, Square.Picasso, FFImageLoading, PhotoView, Plugin.CurrentActivity, Xamarin.Android.Net and Firebase.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Widget;
using Newtonsoft.Json.Linq;

namespace Calligraphy
{
    public static class CalligraphyContextWrapper
    {
        /// <summary>
        /// Nothing is drawn here, so fonts need no wrapping: the context comes back as it is.
        /// </summary>
        public static Context Wrap(Context @base) => @base;
    }
}

namespace Square.Picasso
{
    public class Picasso : Java.Lang.Object
    {
        /// <summary>
        /// Each call gives a new instance here, where Picasso hands back one shared instance.
        /// </summary>
        public static Picasso With(Context context) => new Picasso();
        public RequestCreator Load(string path) => new RequestCreator(path);
    }

    public class RequestCreator : Java.Lang.Object
    {
        private readonly string path;
        internal RequestCreator(string path) => this.path = path;
        /// <summary>
        /// The drawable names the path and is set at once, with nothing downloaded or decoded,
        /// where Picasso loads the image in the background and sets it later.
        /// </summary>
        public void Into(ImageView target) => target.SetImageDrawable(new UrlDrawable(path));
    }
}

namespace FFImageLoading
{
    using FFImageLoading.Work;

    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();
        public TaskParameter LoadUrl(string url) => new TaskParameter(url);
        /// <summary>
        /// No images are cached in this stub, so there is nothing to clear.
        /// </summary>
        public void InvalidateMemoryCache() { }
    }
}

namespace FFImageLoading.Work
{
    public interface ITransformation { }

    public class TaskParameter
    {
        private readonly string url;
        internal TaskParameter(string url) => this.url = url;
        /// <summary>
        /// The flag is ignored and the same parameter comes back; no fade is ever run.
        /// </summary>
        public TaskParameter FadeAnimation(bool enabled) => this;
        /// <summary>
        /// The transformation is ignored: the image is never reshaped, unlike FFImageLoading.
        /// </summary>
        public TaskParameter Transform(ITransformation transformation) => this;
        public void Into(ImageView imageView) => imageView.SetImageDrawable(new UrlDrawable(url));
    }
}

namespace FFImageLoading.Transformations
{
    public class RoundedTransformation : FFImageLoading.Work.ITransformation
    {
        /// <summary>
        /// The radius is ignored; nothing is drawn, so no corners are rounded.
        /// </summary>
        public RoundedTransformation(double radius) { }
    }
}

namespace FFImageLoading.Views
{
    public class ImageViewAsync : ImageView
    {
        public ImageViewAsync(Context context) : base(context) { }
    }
}

namespace ImageViews.Photo
{
    public class PhotoView : ImageView
    {
        public PhotoView(Context context) : base(context) { }
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivity();

        private sealed class CurrentActivity : ICurrentActivity
        {
            /// <summary>
            /// Holds only what a caller sets; nothing here follows the activity lifecycle to track
            /// the current activity.
            /// </summary>
            public Activity Activity { get; set; }
        }
    }
}

namespace Xamarin.Android.Net
{
    /// <summary>
    /// Plain HttpClientHandler; counts the requests in flight so the device stand-in can wait for them.
    /// </summary>
    public class AndroidClientHandler : HttpClientHandler
    {
        private static int inFlight;
        public static int InFlight => inFlight;

        protected override async System.Threading.Tasks.Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, System.Threading.CancellationToken cancellationToken)
        {
            System.Threading.Interlocked.Increment(ref inFlight);
            try
            {
                return await base.SendAsync(request, cancellationToken);
            }
            finally
            {
                System.Threading.Interlocked.Decrement(ref inFlight);
            }
        }
    }
}

namespace Firebase
{
    public class FirebaseApp : Java.Lang.Object
    {
        public static FirebaseApp InitializeApp(Context context) => new FirebaseApp();
    }
}

namespace Firebase.Analytics
{
    /// <summary>
    /// Writes each call to the console.
    /// </summary>
    public class FirebaseAnalytics : Java.Lang.Object
    {
        /// <summary>
        /// Each call gives a new instance; nothing is sent anywhere, only written to the console.
        /// </summary>
        public static FirebaseAnalytics GetInstance(Context context) => new FirebaseAnalytics();
        public void LogEvent(string name, Bundle parameters) => Console.WriteLine($"[analytics] event {name} {parameters}");
        public void SetUserId(string id) => Console.WriteLine($"[analytics] user id {id}");
        public void SetUserProperty(string name, string value) => Console.WriteLine($"[analytics] user property {name}={value}");

        public void SetCurrentScreen(Activity activity, string screenName, string screenClassOverride) =>
            Console.WriteLine($"[analytics] screen {screenName} ({screenClassOverride ?? activity?.GetType().Name})");

        public static class Param
        {
            public const string ItemCategory = "item_category";
            public const string ItemName = "item_name";
            public const string Value = "value";
        }
    }
}

namespace Firebase.RemoteConfig
{
    /// <summary>
    /// The defaults given, overridden by the JSON object in remote-config.json in the app-data
    /// folder (read on every get).
    /// </summary>
    public class FirebaseRemoteConfig : Java.Lang.Object
    {
        private static FirebaseRemoteConfig instance;
        private readonly Dictionary<string, string> defaults = new Dictionary<string, string>();
        public static FirebaseRemoteConfig Instance => instance ?? (instance = new FirebaseRemoteConfig());

        public void SetDefaults(IDictionary<string, object> values)
        {
            foreach (var value in values)
                defaults[value.Key] = value.Value is bool flag ? (flag ? "true" : "false") : Convert.ToString(value.Value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// No fetch happens here, so only the defaults and the JSON file ever give values.
        /// </summary>
        public Task FetchAsync(long cacheExpirationSeconds) => Task.CompletedTask;
        /// <summary>
        /// Always reports success, where Firebase returns false when there is no newly fetched
        /// config to activate.
        /// </summary>
        public bool ActivateFetched() => true;
        public string GetString(string key) => Value(key) ?? "";
        public bool GetBoolean(string key) => new[] { "1", "true", "t", "yes", "y", "on" }.Contains(Value(key)?.ToLowerInvariant());
        public long GetLong(string key) => long.TryParse(Value(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : 0;

        public ICollection<string> GetKeysByPrefix(string prefix) =>
            defaults.Keys.Union(Overrides().Keys).Where(k => k.StartsWith(prefix ?? "", StringComparison.Ordinal)).OrderBy(k => k, StringComparer.Ordinal).ToList();

        private string Value(string key) =>
            Overrides().TryGetValue(key, out var value) || defaults.TryGetValue(key, out value) ? value : null;

        private static Dictionary<string, string> Overrides()
        {
            var path = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "remote-config.json");
            return File.Exists(path)
                ? JObject.Parse(File.ReadAllText(path)).Properties().ToDictionary(
                    p => p.Name,
                    p => p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Newtonsoft.Json.Formatting.None))
                : new Dictionary<string, string>();
        }
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        /// <summary>
        /// A fake token: no messages are ever sent to it.
        /// </summary>
        public string Token => "fake-fcm-token";
        /// <summary>
        /// The token stays the same afterwards, unlike Firebase, which deletes the instance id and
        /// its token.
        /// </summary>
        public void DeleteInstanceId() { }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessaging : Java.Lang.Object
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        public bool AutoInitEnabled { get; set; }
    }
}
