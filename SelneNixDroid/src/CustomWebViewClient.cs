/*
 * Sends every URL the web view would load to another app through a view intent, then returns true
 * so the web view itself does not navigate.
 */
using Android.Content;
using Android.Net;
using Android.Webkit;
using Plugin.CurrentActivity;

namespace SelneNix.Droid
{
    public class CustomWebViewClient : WebViewClient
    {
        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));

            CrossCurrentActivity.Current.Activity.StartActivity(intent);

            return true;
        }
    }
}
