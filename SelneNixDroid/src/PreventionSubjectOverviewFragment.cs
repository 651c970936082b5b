/*
 * Shows the overview screen for one prevention subject: its name, progress, personalize button,
 * banner, theme icon, and two three-column grids of open and finished steps. NewInstance stores
 * the subject as JSON plus a flag in the arguments bundle. Lazy properties read them back on first
 * access, and OnCreate uses them to build the view model. Bindings made in WhenActivated push view
 * model values into the controls wired up in OnViewCreated, and each activation asks the view
 * model to refresh progress. Step clicks are handled only between OnResume and OnPause and are
 * passed to the hosting PreventionSubjectActivity.
 */
using System;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using ReactiveUI.AndroidSupport;
using ReactiveUI;
using Newtonsoft.Json;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Graphics.Drawables;
using FFImageLoading.Transformations;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using FFImageLoading;
using Android.Super.Droid.Extensions;

namespace SelneNix.Droid
{
    public class PreventionSubjectOverviewFragment : ReactiveFragment<PreventionSubjectOverviewViewModel>
    {
        /// <summary>
        /// Bundle keys shared by NewInstance and the lazy getters below; both sides must use the
        /// same key or the value is never read back.
        /// </summary>
        public const string PreventionSubjectExtra = "PreventionSubject";
        public const string PreventionNavigationFromToolExtra = "NavigationFromTool";

        public Android.Support.V7.Widget.Toolbar Toolbar { get; set; }
        public TextView ToolbarTitle { get; set; }
        public ProgressBar ProgressBar { get; set; }
        public TextView FinishedStepsTextView { get; set; }
        public TextView FinishedStepsLabelTextView { get; set; }
        public TextView OthersStepsTextView { get; set; }
        public RecyclerView OpenPreventionSubjectStepRecyclerView { get; set; }
        public RecyclerView FinishedPreventionSubjectStepRecyclerView { get; set; }
        public FrameLayout ThemeFrameLayout { get; set; }
        public FFImageLoading.Views.ImageViewAsync ThemeImageView { get; set; }
        public Button PersonalizeButton { get; set; }
        public TextView BannerTextView { get; set; }

        PreventionSubjectStepAdapter _openPreventionSubjectStepAdapter;
        /// <summary>
        /// Both adapters are created once in OnCreate, attached to their recycler views in
        /// OnViewCreated, and fed data through the activation subscriptions.
        /// </summary>
        public PreventionSubjectStepAdapter OpenPreventionSubjectStepAdapter
        {
            get { return _openPreventionSubjectStepAdapter; }
            set { this.RaiseAndSetIfChanged(ref _openPreventionSubjectStepAdapter, value); }
        }

        PreventionSubjectStepAdapter _finishedPreventionSubjectStepAdapter;
        public PreventionSubjectStepAdapter FinishedPreventionSubjectStepAdapter
        {
            get { return _finishedPreventionSubjectStepAdapter; }
            set { this.RaiseAndSetIfChanged(ref _finishedPreventionSubjectStepAdapter, value); }
        }

        PreventionSubjectViewModel _preventionSubjectViewModel;
        /// <summary>
        /// Deserialized from the arguments on first read and then cached. Throws
        /// ArgumentNullException when the fragment was not built through NewInstance and so has no
        /// subject string.
        /// </summary>
        public PreventionSubjectViewModel PreventionSubjectViewModel
        {
            get
            {
                if (_preventionSubjectViewModel == null)
                {
                    string preventionSubject = Arguments.GetString(PreventionSubjectExtra);
                    if (preventionSubject == null)
                    {
                        throw new ArgumentNullException(PreventionSubjectExtra,
                                                       "You should pass a PreventionSubject Extra");
                    }
                    _preventionSubjectViewModel = new PreventionSubjectViewModel(JsonConvert.DeserializeObject<PreventionSubject>(preventionSubject), null);
                }
                return _preventionSubjectViewModel;
            }
        }

        /// <summary>
        /// Nullable so the bundle is read only once; a missing key gives false.
        /// </summary>
        bool? _preventionNavigationFromTool;
        public bool PreventionNavigationFromTool
        {
            get
            {
                if (!_preventionNavigationFromTool.HasValue)
                {
                    _preventionNavigationFromTool = Arguments.GetBoolean(PreventionNavigationFromToolExtra, false);
                }
                return _preventionNavigationFromTool.Value;
            }
        }

        /// <summary>
        /// The subject travels as a JSON string because a Bundle holds only simple values, and
        /// Android restores Arguments when it recreates the fragment.
        /// </summary>
        public static PreventionSubjectOverviewFragment NewInstance(PreventionSubject preventionSubject, bool navigationFromTool)
        {
            var fragment = new PreventionSubjectOverviewFragment();
            var args = new Bundle();
            args.PutString(PreventionSubjectExtra, JsonConvert.SerializeObject(preventionSubject));
            args.PutBoolean(PreventionNavigationFromToolExtra, navigationFromTool);
            fragment.Arguments = args;
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // Reading the two argument-backed properties here is their first access, so Arguments
            // must already be set at this point.
            ViewModel = new PreventionSubjectOverviewViewModel(PreventionSubjectViewModel, PreventionNavigationFromTool);

            base.OnCreate(savedInstanceState);

            // The adapters must exist before activation, because the subscriptions below take
            // their AddData methods as targets.
            OpenPreventionSubjectStepAdapter = new PreventionSubjectStepAdapter();
            FinishedPreventionSubjectStepAdapter = new PreventionSubjectStepAdapter();

            //-------------------- REX BINDINGS --------------------
            this.WhenActivated(d =>
            {
                // Every binding is added to d, so it is disposed when the fragment is deactivated
                // and created again on the next activation.
                this.OneWayBind(ViewModel, vm => vm.PreventionSubjectViewModel.PreventionSubject.Name, f => f.ToolbarTitle.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.FinishedStepsLabel, f => f.FinishedStepsTextView.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.OthersStepsLabel, f => f.OthersStepsTextView.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.Progress.Progress, f => f.ProgressBar.Progress).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.PersonalizeButtonText, f => f.PersonalizeButton.Text).DisposeWith(d);
                // On Click, the current subject is passed as the command parameter.
                this.BindCommand(ViewModel, vm => vm.StartPreventionSubject, f => f.PersonalizeButton, vm => vm.PreventionSubjectViewModel.PreventionSubject, nameof(PersonalizeButton.Click)).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.BannerLabel, f => f.BannerTextView.Text).DisposeWith(d);
                // Gone, not Invisible, so a hidden banner takes up no layout space.
                this.OneWayBind(ViewModel, vm => vm.ShowBanner, f => f.BannerTextView.Visibility, show => show ? ViewStates.Visible : ViewStates.Gone).DisposeWith(d);
                // Icons without a URL are skipped. Do runs before Subscribe, so the circular
                // background, sized from the frame's layout width, is set before FFImageLoading
                // starts loading the URL into the image view.
                this.WhenAnyValue(f => f.ViewModel.PreventionSubjectViewModel.PreventionSubject.IconData)
                    .Where(iconData => iconData != null && !string.IsNullOrEmpty(iconData.Url))
                    .Do(iconData => ThemeFrameLayout.SetBackgroundDrawable(iconData.GetCircularBackgroundDrawable(ThemeFrameLayout.LayoutParameters.Width)))
                    .Subscribe(iconData => ImageService.Instance.LoadUrl(iconData.Url).Into(ThemeImageView))
                    .DisposeWith(d);
                // Null lists are filtered out; each new non-null OpenSteps value is handed to the
                // adapter's AddData.
                this.WhenAnyValue(f => f.ViewModel.OpenSteps).Where(steps => steps != null).Subscribe(OpenPreventionSubjectStepAdapter.AddData).DisposeWith(d);
                // The finished-steps label follows the list size: with 0 steps it is Gone, with 3
                // steps it is Visible.
                this.WhenAnyValue(f => f.ViewModel.FinishedSteps)
                    .Where(steps => steps != null)
                    .Do(steps => FinishedStepsLabelTextView.Visibility = steps.Count > 0 ? ViewStates.Visible : ViewStates.Gone)
                    .Subscribe(FinishedPreventionSubjectStepAdapter.AddData)
                    .DisposeWith(d);

                // Observable.Return emits a single Unit, so the refresh command runs exactly once
                // per activation.
                Observable.Return(System.Reactive.Unit.Default).InvokeCommand(ViewModel.RefreshPreventionSubjectProgress).DisposeWith(d);

            });

        }

        /// <summary>
        /// e is the clicked position and indexes ViewModel.OpenSteps directly, so the adapter must
        /// keep its items in the same order as that list.
        /// </summary>
        void OnItemOpenStepsClick(object sender, int e)
        {
            OnItemSelected(ViewModel.OpenSteps[e]);
        }

        /// <summary>
        /// Same as the open-steps handler, but indexes FinishedSteps.
        /// </summary>
        void OnItemFinishedStepsClick(object sender, int e)
        {
            OnItemSelected(ViewModel.FinishedSteps[e]);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_prevention_subject_overview, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            this.WireUpControlsLocal(view);

            // The host must be an AppCompatActivity. The built-in title is hidden because
            // ToolbarTitle shows the subject name through its binding.
            var appCompatActivity = Activity as AppCompatActivity;
            appCompatActivity.SetSupportActionBar(Toolbar);
            appCompatActivity.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            appCompatActivity.SupportActionBar.SetDisplayShowTitleEnabled(false);

            // Adapters were created in OnCreate, so they are attached here, as soon as the views
            // exist.
            OpenPreventionSubjectStepRecyclerView.SetLayoutManager(new GridLayoutManager(Activity, 3));
            OpenPreventionSubjectStepRecyclerView.SetAdapter(OpenPreventionSubjectStepAdapter);

            FinishedPreventionSubjectStepRecyclerView.SetLayoutManager(new GridLayoutManager(Activity, 3));
            FinishedPreventionSubjectStepRecyclerView.SetAdapter(FinishedPreventionSubjectStepAdapter);

        }

        public override void OnResume()
        {
            base.OnResume();
            // Handlers are attached on resume and removed on pause. This means clicks are handled
            // only while the fragment is in the foreground, and a handler is never added twice.
            FinishedPreventionSubjectStepAdapter.ItemClick += OnItemFinishedStepsClick;
            OpenPreventionSubjectStepAdapter.ItemClick += OnItemOpenStepsClick;
            // Analytics events are sent on every resume, not only on the first display.
            FirebaseHelper.TrackThemeEvent(FirebaseEventName.ThemeViewed, ViewModel.PreventionSubjectViewModel.PreventionSubject.Id);
            FirebaseHelper.TrackScreen(Screen.PreventionSubjectOverview, "PreventionSubjectActivity");
        }

        public override void OnPause()
        {
            base.OnPause();
            FinishedPreventionSubjectStepAdapter.ItemClick -= OnItemFinishedStepsClick;
            OpenPreventionSubjectStepAdapter.ItemClick -= OnItemOpenStepsClick;
        }

        /// <summary>
        /// A null step skips navigation, but the output is still set so that whoever awaits the
        /// interaction gets its Unit result.
        /// </summary>
        void HandleOpenPreventionSubjectStep(InteractionContext<(PreventionSubject preventionSubject, PreventionSubjectStep preventionSubjectStep), System.Reactive.Unit> context)
        {
            if (context.Input.preventionSubjectStep != null)
            {
                OnItemSelected(new PreventionSubjectStepViewModel(context.Input.preventionSubject, context.Input.preventionSubjectStep));
            }
            context.SetOutput(System.Reactive.Unit.Default);
        }

        /// <summary>
        /// The int input is not used; the handler always opens ToolActivity and then completes the
        /// interaction.
        /// </summary>
        void HandleOpenTool(InteractionContext<int, System.Reactive.Unit> context)
        {
            StartActivity(new Intent(Activity, typeof(ToolActivity)));
            context.SetOutput(System.Reactive.Unit.Default);
        }

        /// <summary>
        /// Requires the host to be a PreventionSubjectActivity, which shows the step fragment for
        /// the chosen subject and step.
        /// </summary>
        void OnItemSelected(PreventionSubjectStepViewModel preventionSubjectStepViewModel)
        {
            var preventionSubjectActivity = Activity as PreventionSubjectActivity;
            preventionSubjectActivity.ShowPreventionSubjectStepFragment(preventionSubjectStepViewModel.PreventionSubject, preventionSubjectStepViewModel.PreventionSubjectStep, false);
        }

    }
}
