using System;
using Android.Content;
using Plugin.CurrentActivity;

namespace SelneNix.Droid
{
    /// <summary>
    /// Opens a link outside the app with an ACTION_VIEW intent and records an OpenLink event.
    /// </summary>
    public class UriService : IUriService
    {
        public bool OpenUrl(Uri uri, string firebaseItemName)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.ToString()));
            CrossCurrentActivity.Current.Activity.StartActivity(intent);

            FirebaseHelper.TrackEvent(FirebaseEventName.OpenLink, "", firebaseItemName);

            return true;
        }
    }
}
