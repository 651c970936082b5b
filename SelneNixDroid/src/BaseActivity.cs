/*
 * Base for the app's activities without a typed view model. It turns on vector drawables from
 * resources, wraps the context so Calligraphy can handle fonts, and locks the screen to portrait.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Calligraphy;
using ReactiveUI.AndroidSupport;
using Plugin.CurrentActivity;
using Xamarin.Essentials;
using Android.Content.PM;

namespace SelneNix.Droid
{
    [Activity(TaskAffinity = "nl.miverex.selnenix")]
    public class BaseActivity : ReactiveAppCompatActivity
    {
        public BaseActivity()
        {
            // This is a static AppCompat switch, so setting it affects all later vector resource
            // loading, not only this instance.
            AppCompatDelegate.CompatVectorFromResourcesEnabled = true;
        }

        protected override void AttachBaseContext(Context @base)
        {
            // The wrapped context has to be attached here, before any view is inflated, for
            // Calligraphy to reach inflated views.
            base.AttachBaseContext(CalligraphyContextWrapper.Wrap(@base));
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            RequestedOrientation = ScreenOrientation.Portrait;
        }
    }
}
