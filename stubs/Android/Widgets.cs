// Stands in for Android.Widget, Android.Webkit, Android.Text(.Method) and Android.Graphics(.Drawables).
using System;
using System.Net;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Java.Lang;

namespace Android.Widget
{
    public class TextView : View
    {
        private ICharSequence text = new Java.Lang.String("");
        private string hint;
        public TextView(Context context) : base(context) { }

        /// <summary>
        /// Never null: setting null gives "", as on Android.
        /// </summary>
        public string Text
        {
            get => text.ToString();
            set => TextFormatted = new Java.Lang.String(value);
        }

        public ICharSequence TextFormatted
        {
            get => text;
            set
            {
                var old = text;
                text = value ?? new Java.Lang.String("");
                if (old.ToString() == text.ToString())
                    return;
                OnPropertyChanged(nameof(Text));
                OnPropertyChanged(nameof(TextFormatted));
            }
        }

        public void SetText(ICharSequence text, BufferType type) => TextFormatted = text;

        public string Hint
        {
            get => hint;
            set => Set(ref hint, value);
        }

        public IMovementMethod MovementMethod { get; set; }

        /// <summary>
        /// A tap on the link with this text in HTML text: with LinkMovementMethod it opens by an
        /// ACTION_VIEW intent, as Android's URLSpan does; without it the tap does nothing.
        /// </summary>
        public void ClickLink(string linkText)
        {
            var url = Html.LinkUrl((TextFormatted as Html.Spanned)?.Source, linkText);
            if (MovementMethod is LinkMovementMethod)
                Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(url)));
        }

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2,
        }
    }

    /// <summary>
    /// ReactiveUI.Events' widget events (the Android.Views ones, reachable with only Android.Widget in scope).
    /// </summary>
    public static class EventsMixin
    {
        public static RxTextViewEvents Events(this TextView item) => new RxTextViewEvents(item);
    }

    public class RxTextViewEvents : RxViewEvents
    {
        public RxTextViewEvents(TextView data) : base(data) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class CompoundButton : Button
    {
        private bool isChecked;
        public CompoundButton(Context context) : base(context) { }

        public bool Checked
        {
            get => isChecked;
            set => Set(ref isChecked, value);
        }

        public void Toggle() => Checked = !Checked;

        /// <summary>
        /// A tap toggles, then runs the click handlers.
        /// </summary>
        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        /// <summary>
        /// What shows: its ToString names it (a drawable resource, an image URL...).
        /// </summary>
        public Drawable Drawable { get; private set; }

        public void SetImageDrawable(Drawable drawable) => Drawable = drawable;
        public void SetImageResource(int resId) => Drawable = new ResourceDrawable(resId);
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
    }

    public class ProgressBar : View
    {
        private int progress;
        public ProgressBar(Context context) : base(context) { }
        public int Max { get; set; } = 100;

        /// <summary>
        /// Kept within 0..Max, as on Android.
        /// </summary>
        public int Progress
        {
            get => progress;
            set => Set(ref progress, System.Math.Max(0, System.Math.Min(Max, value)));
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        internal override ViewGroup.LayoutParams CreateLayoutParams(int width, int height) => new LayoutParams(width, height);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }
}

namespace Android.Webkit
{
    public class WebView : View
    {
        public WebView(Context context) : base(context) { }
        public WebSettings Settings { get; } = new WebSettings();

        /// <summary>
        /// The page loaded with LoadData (HTML), for the device stand-in to show.
        /// </summary>
        public string Data { get; private set; }

        public static void SetWebContentsDebuggingEnabled(bool enabled) { }
        private WebViewClient client;
        public void SetWebViewClient(WebViewClient client) => this.client = client;
        public void LoadData(string data, string mimeType, string encoding) => Data = data;

        /// <summary>
        /// A tap on the link with this text in the page: its URL goes to the client (no web here to
        /// load it in place).
        /// </summary>
        public void ClickLink(string linkText) => client?.ShouldOverrideUrlLoading(this, Html.LinkUrl(Data, linkText));
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
    }
}

namespace Android.Text
{
    public interface ISpanned : ICharSequence { }

    public enum FromHtmlOptions
    {
        ModeLegacy = 0,
    }

    /// <summary>
    /// HTML to plain text: line breaks for br and paragraphs, tags dropped, entities decoded.
    /// </summary>
    public static class Html
    {
        public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy);

        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            var text = Regex.Replace(source ?? "", @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"</p\s*>", "\n\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", "");
            return new Spanned(WebUtility.HtmlDecode(text).Trim(), source);
        }

        /// <summary>
        /// The URL of the link (a href) in the HTML whose text is linkText; a missing one fails loudly.
        /// </summary>
        internal static string LinkUrl(string html, string linkText)
        {
            foreach (Match link in Regex.Matches(html ?? "", @"<a\s[^>]*href\s*=\s*[""']([^""']*)[""'][^>]*>(.*?)</a\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                if (FromHtml(link.Groups[2].Value).ToString() == linkText)
                    return WebUtility.HtmlDecode(link.Groups[1].Value);
            throw new ArgumentException("No link " + linkText);
        }

        /// <summary>
        /// The text, and the HTML it came from for its links.
        /// </summary>
        internal sealed class Spanned : Java.Lang.String, ISpanned
        {
            internal readonly string Source;
            public Spanned(string value, string source) : base(value) => Source = source;
        }
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod { }
    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod { }
}

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int argb;
        public Color(int argb) => this.argb = argb;
        public int ToArgb() => argb;
        public static implicit operator int(Color color) => color.argb;

        /// <summary>
        /// "#RRGGBB" or "#AARRGGBB"; anything else throws, as on Android.
        /// </summary>
        public static Color ParseColor(string colorString)
        {
            if (colorString == null || !colorString.StartsWith("#") || (colorString.Length != 7 && colorString.Length != 9)
                || !uint.TryParse(colorString.Substring(1), System.Globalization.NumberStyles.HexNumber, null, out var value))
                throw new ArgumentException("Unknown color: " + colorString);
            return new Color(unchecked((int)(colorString.Length == 7 ? value | 0xFF000000 : value)));
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object { }

    public enum ShapeType
    {
        Rectangle = 0,
        Oval = 1,
    }

    public class GradientDrawable : Drawable
    {
        private ShapeType shape;
        private int color;
        private int width = -1;
        private int height = -1;
        public void SetShape(ShapeType shape) => this.shape = shape;
        public void SetColor(int argb) => color = argb;

        public void SetSize(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public override string ToString() => $"GradientDrawable({shape}, #{color:X8}, {width}x{height})";
    }

    /// <summary>
    /// A drawable resource by id, e.g. "@drawable/inprogress".
    /// </summary>
    internal sealed class ResourceDrawable : Drawable
    {
        private readonly string name;

        public ResourceDrawable(int id)
        {
            var entry = Content.Res.ResourceTable.Entry(id) ?? throw new InvalidOperationException($"No drawable with id 0x{id:x8} in the app's Resource class");
            name = "@" + entry.Type + "/" + entry.Name;
        }

        public override string ToString() => name;
    }

    /// <summary>
    /// An image loaded from a URL (Picasso, FFImageLoading).
    /// </summary>
    internal sealed class UrlDrawable : Drawable
    {
        private readonly string url;
        public UrlDrawable(string url) => this.url = url;
        public override string ToString() => url;
    }
}
