/*
 * Shows one step of a prevention subject. NewInstance stores the subject and the step as JSON
 * strings in the arguments bundle. Two lazy properties deserialize them, and OnCreate hands both
 * to the view model. Bindings made on activation push the view model's title, HTML description,
 * images, icon and allowed actions into controls that OnViewCreated wires up. A click on an action
 * runs the HandleAction command, and each result of that command sends the activity back. The view
 * model's date request is answered by a dialog whose buttons set the output.
 */
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using FFImageLoading;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.AndroidSupport;
using Android.Super.Droid.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace SelneNix.Droid
{
    public class PreventionSubjectStepDetailFragment : ReactiveFragment<PreventionSubjectStepDetailViewModel>
    {
        /// <summary>
        /// Keys into the arguments bundle; NewInstance writes the first two as JSON strings.
        /// </summary>
        public const string PreventionSubjectExtra = "PreventionSubject";
        public const string PreventionSubjectStepExtra = "PreventionSubjectStep";
        public const string PreventionNavigationFromToolExtra = "NavigationFromTool";
        private PreventionSubjectStepActionAdapter _preventionSubjectStepActionAdapter;
        private PreventionSubject _preventionSubject;
        private PreventionSubjectStep _preventionSubjectStep;
        public Android.Widget.ImageView HeaderImageView { get; set; }
        public Android.Widget.ImageView ThemeIconView { get; set; }
        public Android.Widget.TextView TitleTextView { get; set; }
        public Android.Webkit.WebView DescriptionWebView { get; set; }
        public RecyclerView PreventionSubjectStepActionRecyclerView { get; set; }
        public Android.Support.V7.Widget.Toolbar Toolbar { get; set; }
        public Android.Widget.TextView ToolbarTitle { get; set; }
        /// <summary>
        /// RaiseAndSetIfChanged raises a change notification only when a different reference is
        /// assigned, so ReactiveUI observers of this property see replacements.
        /// </summary>
        public PreventionSubjectStepActionAdapter PreventionSubjectStepActionAdapter { get => _preventionSubjectStepActionAdapter; set => this.RaiseAndSetIfChanged(ref _preventionSubjectStepActionAdapter, value); }
        public PreventionSubject PreventionSubject
        {
            get
            {
                // Parsed once and cached in the field. If the key is missing, an
                // ArgumentNullException is thrown. A stored JSON "null" parses to null, leaves the
                // cache empty, and is parsed again on every read.
                if (_preventionSubject == null)
                {
                    var preventionSubject = Arguments.GetString(PreventionSubjectExtra);
                    if (preventionSubject == null)
                    {
                        throw new ArgumentNullException(PreventionSubjectStepExtra, "You should pass a PreventionSubject Extra");
                    }

                    _preventionSubject = JsonConvert.DeserializeObject<PreventionSubject>(preventionSubject);
                }

                return _preventionSubject;
            }
        }
        public PreventionSubjectStep PreventionSubjectStep
        {
            get
            {
                if (_preventionSubjectStep == null)
                {
                    var preventionSubjectStep = Arguments.GetString(PreventionSubjectStepExtra);
                    if (preventionSubjectStep == null)
                    {
                        throw new ArgumentNullException(PreventionSubjectStepExtra, "You should pass a PreventionSubjectStep Extra");
                    }

                    _preventionSubjectStep = JsonConvert.DeserializeObject<PreventionSubjectStep>(preventionSubjectStep);
                }

                return _preventionSubjectStep;
            }
        }

        /// <summary>
        /// Keeping the objects as strings in Arguments lets the platform restore them when it
        /// recreates the fragment, so the lazy properties can always rebuild them.
        /// </summary>
        public static PreventionSubjectStepDetailFragment NewInstance(PreventionSubject preventionSubject, PreventionSubjectStep preventionSubjectStep, bool navigationFromTool = false)
        {
            var detailFragment = new PreventionSubjectStepDetailFragment();
            Bundle args = new Bundle();
            args.PutString(PreventionSubjectExtra, Newtonsoft.Json.JsonConvert.SerializeObject(preventionSubject));
            args.PutString(PreventionSubjectStepExtra,
                Newtonsoft.Json.JsonConvert.SerializeObject(preventionSubjectStep));
            detailFragment.Arguments = args;

            return detailFragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // Reading the two properties here requires Arguments to be set already, as NewInstance
            // does.
            ViewModel = new PreventionSubjectStepDetailViewModel(PreventionSubject, PreventionSubjectStep);
            base.OnCreate(savedInstanceState);

            // The adapter is created before the activation block subscribes its AddData, and
            // before OnViewCreated attaches it to the list.
            PreventionSubjectStepActionAdapter = new PreventionSubjectStepActionAdapter();

            // Every subscription inside is disposed through d when the fragment deactivates, so no
            // binding outlives its view.
            this.WhenActivated(d =>
            {
                this.OneWayBind(ViewModel, vm => vm.PreventionSubjectStep.Title, v => v.ToolbarTitle.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.PreventionSubjectStep.Title, v => v.TitleTextView.Text)
                    .DisposeWith(d);
                // Each new HTML value replaces the whole page loaded in the web view.
                this.WhenAnyValue(f => f.ViewModel.PreventionSubjectStepDescriptionHTML)
                    .Subscribe(html => { DescriptionWebView.LoadData(html, "text/html", "UTF-8"); })
                    .DisposeWith(d);
                this.WhenAnyValue(f => f.ViewModel.PreventionSubjectStep.Image)
                    .Subscribe(image => { ImageService.Instance.LoadUrl(image).Into(HeaderImageView); })
                    .DisposeWith(d);
                // Visibility is updated for every value, including null. Only an icon with a
                // non-empty Url goes on to get a background and an image load. For example, an
                // icon with an empty Url stays visible but loads nothing.
                this.WhenAnyValue(f => f.ViewModel.PreventionSubjectStep.IconData)
                    .Do(iconData => { ThemeIconView.Visibility = iconData == null ? ViewStates.Gone : ViewStates.Visible; })
                    .Where(iconData => iconData != null && !String.IsNullOrEmpty(iconData.Url))
                    .Do(iconData => ThemeIconView.Background = iconData.GetCircularBackgroundDrawable(ThemeIconView.LayoutParameters.Width, 0))
                    .Subscribe(iconData => ImageService.Instance.LoadUrl(iconData.Url).Into(ThemeIconView))
                    .DisposeWith(d);
                this.WhenAnyValue(f => f.ViewModel.PreventionSubjectStep.AllowedActions)
                    .Where(actions => actions != null)
                    .Select(actions => new List<PreventionSubjectStepActionViewModel>((actions.Select((action, index) => new PreventionSubjectStepActionViewModel(action, index == 0)))))
                    .Subscribe(PreventionSubjectStepActionAdapter.AddData)
                    .DisposeWith(d);
                // WhenAnyObservable follows the command's output, so each finished action leads to
                // HandleActionFinished.
                this.WhenAnyObservable(f => f.ViewModel.HandleAction)
                    .Subscribe(HandleActionFinished)
                    .DisposeWith(d);
                this.WhenAnyValue(f => f.ViewModel)
                    .Subscribe(vm =>
                    {
                        // The handler is registered again whenever the ViewModel reference
                        // changes. Each registration ends with the activation scope.
                        vm.RequestScheduleDateTime.RegisterHandler(ShowScheduleSheet).DisposeWith(d);
                    })
                    .DisposeWith(d);
            });
        }

        public override void OnResume()
        {
            base.OnResume();
            // Attaching on resume and detaching on pause means clicks are handled only while the
            // fragment is in the foreground, and the handler is never attached twice. The tracking
            // calls also repeat on every resume.
            PreventionSubjectStepActionAdapter.ItemClick += OnPreventionSubjectStepActionClick;
            FirebaseHelper.TrackStepEvent(FirebaseEventName.StepViewed, PreventionSubject.Id, PreventionSubjectStep.Id);
            FirebaseHelper.TrackScreen(Screen.PreventionSubjectStep, nameof(PreventionSubjectStepDetailFragment));
        }

        public override void OnPause()
        {
            base.OnPause();
            PreventionSubjectStepActionAdapter.ItemClick -= OnPreventionSubjectStepActionClick;
        }

        private void OnPreventionSubjectStepActionClick(object sender, int e)
        {
            // e is the clicked position, used as an index into AllowedActions. The wrapper passes
            // true for any position, whereas the list marks only index 0 that way.
            Observable.Return(new PreventionSubjectStepActionViewModel(ViewModel.PreventionSubjectStep.AllowedActions[e], true))
                .InvokeCommand(ViewModel.HandleAction);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment machinery adds the returned view to the
            // container itself.
            return inflater.Inflate(Resource.Layout.prevention_subject_step_fragment, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // This must run before the control properties below are used.
            this.WireUpControlsLocal(view);

            var appCompatActivity = Activity as AppCompatActivity;
            // The cast assumes an AppCompatActivity host. The built-in title is hidden because
            // ToolbarTitle is bound to the step title instead.
            appCompatActivity.SetSupportActionBar(Toolbar);

            appCompatActivity.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            appCompatActivity.SupportActionBar.SetDisplayShowTitleEnabled(false);

            DescriptionWebView.Settings.JavaScriptEnabled = true;
            DescriptionWebView.SetWebViewClient(new CustomWebViewClient());

            PreventionSubjectStepActionRecyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
            PreventionSubjectStepActionRecyclerView.SetAdapter(PreventionSubjectStepActionAdapter);
        }
        private void HandleActionFinished(Unit unit)
        {
            // Called once per HandleAction result and leaves the screen as the back key would.
            Activity.OnBackPressed();
        }
        private Task ShowScheduleSheet(IInteractionContext<Unit, DateTime> context)
        {
            // The returned task keeps the interaction pending until a button sets the output and
            // completes it. SetCancelable(false) prevents dismissal without a button, which would
            // leave the task unfinished.
            var tcs = new TaskCompletionSource<Unit>();
            var alertDialog = new Android.Support.V7.App.AlertDialog.Builder(Activity)
                .SetTitle(ViewModel.DialogReminderTitle)
                .SetMessage(ViewModel.DialogReminderMessage)
                .SetCancelable(false);

            alertDialog.SetNeutralButton("Annuleren", delegate
            {
                // The neutral button outputs a default DateTime rather than a real date.
                context.SetOutput(new DateTime());
                tcs.SetResult(Unit.Default);
            });
            alertDialog.SetNegativeButton("Morgen", delegate (Object d, DialogClickEventArgs e)
            {
                // The date is taken from the moment of the press. For example, a press at 10:00 on
                // Monday gives Tuesday 10:00 here, and the next Monday 10:00 from the positive
                // button.
                context.SetOutput(DateTime.Now.AddDays(1));
                tcs.SetResult(Unit.Default);
            });
            alertDialog.SetPositiveButton("Volgende week", delegate (Object d, DialogClickEventArgs e)
            {
                context.SetOutput(DateTime.Now.AddDays(7));
                tcs.SetResult(Unit.Default);
            });
            alertDialog.Show();
            return tcs.Task;
        }
    }
}
