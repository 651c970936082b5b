/*
 * Shows a prevention subject in the nav_host container, either as an overview fragment or, when a
 * step was passed, as that step's detail fragment. Callers start it through the static Launch
 * overloads, which write the subject and optional step to intent extras as JSON. The cached
 * properties parse those extras on first read. Because the activity is single-task, a later launch
 * can arrive through OnNewIntent, which picks the fragment with the same test as OnCreate. Back
 * and Up both pop the fragment back stack until one entry remains, then finish the activity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Newtonsoft.Json;
using ReactiveUI.AndroidSupport;
using System;

namespace SelneNix.Droid
{
    /// <summary>
    /// SingleTask means a launch while an instance already exists may reuse it and deliver the
    /// intent to OnNewIntent, rather than create a second activity.
    /// </summary>
    [Activity(Theme = "@style/Theme.SelneNix", ParentActivity = typeof(MainActivity), LaunchMode = Android.Content.PM.LaunchMode.SingleTask)]
    public class PreventionSubjectActivity : ReactiveAppCompatActivity
    {
        /// <summary>
        /// Launch writes these keys and the properties read them, so both sides must use the same
        /// names.
        /// </summary>
        public const string PreventionSubjectExtra = "PreventionSubject";
        public const string PreventionSubjectStepExtra = "PreventionSubjectStep";
        public const string PreventionNavigationFromToolExtra = "NavigationFromTool";

        /// <summary>
        /// The step-detail fragment is added under this tag so ShowPreventionSubjectStepFragment
        /// can find the one on screen.
        /// </summary>
        private const string preventionSubjectStepTag = "PREVENTION_SUBJECT_STEP";
        /// <summary>
        /// Every fragment transaction is added to the back stack under this one name.
        /// </summary>
        private const string preventionSubjectStack = "PREVENTION_SUBJECT";

        PreventionSubject _preventionSubject = null;
        public PreventionSubject PreventionSubject
        {
            get
            {
                // The subject is required: a missing extra throws on first read, which happens in
                // OnCreate.
                if (_preventionSubject == null)
                {
                    var preventionSubjectString = Intent.GetStringExtra(PreventionSubjectExtra);
                    if (preventionSubjectString == null)
                        throw new ArgumentNullException(PreventionSubjectExtra, "You should pass a PreventionSubject Extra");

                    _preventionSubject = JsonConvert.DeserializeObject<PreventionSubject>(preventionSubjectString);
                }
                return _preventionSubject;
            }
        }
        PreventionSubjectStep _preventionSubjectStep = null;
        public PreventionSubjectStep PreventionSubjectStep
        {
            get
            {
                if (_preventionSubjectStep == null)
                {
                    var preventionSubjectStepString = Intent.GetStringExtra(PreventionSubjectStepExtra);
                    // The step is optional, and null selects the overview fragment; nothing is
                    // cached then, so the extra is read again on each access.
                    if (preventionSubjectStepString == null)
                        return null;

                    _preventionSubjectStep = JsonConvert.DeserializeObject<PreventionSubjectStep>(preventionSubjectStepString);

                }
                return _preventionSubjectStep;
            }
        }

        /// <summary>
        /// Nullable so that "not read yet" is distinct from a stored false; the extra defaults to
        /// false when absent.
        /// </summary>
        bool? _preventionNavigationFromTool = null;
        public bool PreventionNavigationFromTool
        {
            get
            {
                if (!_preventionNavigationFromTool.HasValue)
                {
                    _preventionNavigationFromTool = Intent.GetBooleanExtra(PreventionNavigationFromToolExtra, false);
                }
                return _preventionNavigationFromTool.Value;
            }
        }

        public static void Launch(Context context, PreventionSubject preventionSubject, bool navigationFromTool = false)
        {
            var intent = new Intent(context, typeof(PreventionSubjectActivity));
            // NewTask lets callers pass a non-Activity context such as the application context.
            intent.AddFlags(ActivityFlags.NewTask);
            intent.PutExtra(PreventionSubjectExtra, JsonConvert.SerializeObject(preventionSubject));
            intent.PutExtra(PreventionNavigationFromToolExtra, navigationFromTool);
            context.StartActivity(intent);
        }

        public static void Launch(Context context, PreventionSubject preventionSubject, PreventionSubjectStep preventionSubjectStep, 
            bool navigationFromTool = false)
        {
            var intent = new Intent(context, typeof(PreventionSubjectActivity));
            intent.AddFlags(ActivityFlags.NewTask);
            intent.PutExtra(PreventionSubjectExtra, JsonConvert.SerializeObject(preventionSubject));
            // Only this overload adds the step extra, so the first overload always opens on the
            // overview.
            intent.PutExtra(PreventionSubjectStepExtra, JsonConvert.SerializeObject(preventionSubjectStep));
            intent.PutExtra(PreventionNavigationFromToolExtra, navigationFromTool);

            context.StartActivity(intent);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // The cached values were read from the previous intent; clearing them before swapping
            // Intent makes the getters below parse the new extras instead of returning the old
            // subject, step and flag.
            _preventionSubjectStep = null;
            _preventionSubject = null;
            _preventionNavigationFromTool = null;
            Intent = intent;

            // The chosen fragment is pushed on top of the existing back stack, so Back returns to
            // the screen shown before this launch.
            if (PreventionSubjectStep == null)
                ShowPreventionSubjectFragment(PreventionSubject, PreventionNavigationFromTool);
            else
                ShowPreventionSubjectStepFragment(PreventionSubject, PreventionSubjectStep, PreventionNavigationFromTool);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The layout must contain nav_host, the container both fragment methods replace.
            SetContentView(Resource.Layout.PreventionSubjectLayout);

            if (PreventionSubjectStep == null)
                ShowPreventionSubjectFragment(PreventionSubject, PreventionNavigationFromTool);
            else
                ShowPreventionSubjectStepFragment(PreventionSubject, PreventionSubjectStep, PreventionNavigationFromTool);

        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    OnBackPressed();
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            // Each shown fragment adds one entry. Example: overview then a step gives 2, so Back
            // pops to the overview; at 1, Back finishes instead of leaving an empty container.
            if (SupportFragmentManager.BackStackEntryCount > 1)
            {
                SupportFragmentManager.PopBackStack();
            }
            else
            {
                Finish();
            }
        }

        void ShowPreventionSubjectFragment(PreventionSubject preventionSubject, bool navigationFromTool = false)
        {
            // CommitAllowingStateLoss does not throw when this runs after the activity state was
            // saved, as can happen in OnNewIntent; the change may then be lost on recreation.
            SupportFragmentManager.BeginTransaction()
                            .AddToBackStack(preventionSubjectStack)
                            .Replace(Resource.Id.nav_host, PreventionSubjectOverviewFragment.NewInstance(preventionSubject, navigationFromTool))
                            .CommitAllowingStateLoss();
        }

        public void ShowPreventionSubjectStepFragment(PreventionSubject preventionSubject, PreventionSubjectStep preventionSubjectStep,
            bool navigationFromTool = false)
        {
            // If the visible detail fragment already shows a step with the same Id, nothing is
            // pushed, so repeated launches for one step do not stack duplicate entries.
            if (SupportFragmentManager.FindFragmentByTag(preventionSubjectStepTag) is PreventionSubjectStepDetailFragment fragment
                && fragment.IsVisible && fragment.PreventionSubjectStep.Id == preventionSubjectStep.Id)
                return;

            FragmentTransaction ft = SupportFragmentManager.BeginTransaction()
                .AddToBackStack(preventionSubjectStack)
                .Replace(Resource.Id.nav_host, PreventionSubjectStepDetailFragment.NewInstance(preventionSubject, preventionSubjectStep, navigationFromTool), 
                         preventionSubjectStepTag);

            // Custom animations are set only when an entry already exists, never for the
            // activity's first screen.
            if(SupportFragmentManager.BackStackEntryCount > 0)
            {
                ft.SetCustomAnimations(Resource.Animation.abc_slide_in_bottom, Resource.Animation.abc_fade_out, Resource.Animation.abc_fade_in, Resource.Animation.abc_slide_out_bottom);
            }
            // Unlike the overview path, a plain Commit throws if called after the activity state
            // was saved.
            ft.Commit();

        }
    }
}
