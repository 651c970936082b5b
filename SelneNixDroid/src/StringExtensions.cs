/*
 * String helpers for HTML: FromHtml turns markup into styled Android text, and ToHtml wraps a
 * fragment in a minimal HTML document. Both return null for null input.
 */
using Android.Text;
using Java.Lang;

namespace SelneNix.Droid
{
    public static class StringExtensions
    {
        public static ICharSequence FromHtml(this string source)
        {
            if (source == null) { return null; }
            ISpanned spanned;

            // API 24 and up take a flags argument, and ModeLegacy is passed there. Older versions
            // use the single-argument overload.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.N)
            {
                spanned = Android.Text.Html.FromHtml(source, FromHtmlOptions.ModeLegacy);
            }
            else
            {
                spanned = Android.Text.Html.FromHtml(source);
            }

            return spanned;
        }

        public static string ToHtml(this string source)
        {
            if (source == null) { return null; }
            // For example "<b>Hi</b>" becomes "<!DOCTYPE
            // html><html><body><b>Hi</b></body></html>"; the source is inserted as is.
            return @"<!DOCTYPE html><html><body>" + source + @"</body></html>";
        }
    }
}
