/*
 * Typed counterpart of the non-generic base activity, for ReactiveUI activities bound to a
 * TViewModel. It repeats the same vector drawable, Calligraphy context and portrait-only setup.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using ReactiveUI.AndroidSupport;
using ReactiveUI;
using Calligraphy;
using Android.Content.PM;

namespace SelneNix.Droid
{
    public class BaseActivity<TViewModel> : ReactiveAppCompatActivity<TViewModel>
        where TViewModel : class
    {
        public BaseActivity()
        {
            // This static AppCompat switch is set again on each construction, so vector drawables
            // can load from resources.
            AppCompatDelegate.CompatVectorFromResourcesEnabled = true;
        }

        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(CalligraphyContextWrapper.Wrap(@base));
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // This runs after base.OnCreate, so the ReactiveUI base setup comes first. A subclass
            // that overrides OnCreate must call this method to stay in portrait.
            RequestedOrientation = ScreenOrientation.Portrait;
        }
    }
}
