/*
 * Shows the user's profile: a header with name and address, a vertical list of prevention subjects
 * and a horizontal banner of prevention tools. OnCreate builds the view model and both adapters,
 * and may open a subject that was left pending in user preferences. Inside WhenActivated the view
 * model's lists feed the adapters and its header and banner flag drive the views. OnViewCreated
 * wires the controls and attaches the adapters. Click handlers are attached only between OnResume
 * and OnPause, and they open tool, subject or profile detail screens.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Widget;
using FHPassion;
using Pririrex.Preferences;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.AndroidSupport;

namespace SelneNix.Droid
{
    public class ProfileOverviewFragment : ReactiveFragment<ProfileOverviewViewModel>
    {
		/// <summary>
		/// Preference key for a pending subject stored as JSON; it is read and cleared once in
		/// OnCreate.
		/// </summary>
		public const string PreventionSubjectKey = "preventionSubject";

        public Android.Support.V7.Widget.Toolbar Toolbar { get; set; }

        public TextView ToolbarTitle { get; set; }

        public LinearLayout ProfileDetailsLinearLayout { get; set; }

        public LinearLayout SavedSolutionsLinearLayout { get; set; }

        public LinearLayout BannerToolWrapper { get; set; }

        public RelativeLayout BannerToolWrapperRelativeLayout { get; set; }

        public TextView NameTextView { get; set; }

        public TextView AddressTextView { get; set; }

        public TextView SavedSolutionTextView { get; set; }

        public TextView BannerToolTitleTextView { get; set; }

        public RecyclerView BannerToolRecyclerView { get; set; }

        public RecyclerView PreventionSubjectRecyclerView { get; set; }

        /// <summary>
        /// Yields null when the host activity is not a MainActivity.
        /// </summary>
        protected MainActivity MainActivity => Activity as MainActivity;

        private PreventionSubjectAdapter _preventionSubjectAdapter;
        public PreventionSubjectAdapter PreventionSubjectAdapter { get => _preventionSubjectAdapter; set => this.RaiseAndSetIfChanged(ref _preventionSubjectAdapter, value); }

        private PreventionToolAdapter _preventionToolAdapter;
        public PreventionToolAdapter PreventionToolAdapter { get => _preventionToolAdapter; set => this.RaiseAndSetIfChanged(ref _preventionToolAdapter, value); }


        public static ProfileOverviewFragment NewInstance()
        {
            return new ProfileOverviewFragment();
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // Set before anything else in OnCreate, because the handler registration and
            // activation block below both dereference ViewModel.
            ViewModel = new ProfileOverviewViewModel();
            base.OnCreate(savedInstanceState);

            // When the view model raises this interaction, the fragment opens NotificationActivity
            // and completes it.
            ViewModel.OpenNotificationMessage.RegisterHandler(context => HandleOpenNotificationMessage(context));

            // Emits the stored string once, synchronously, and a null or empty value stops the
            // chain. A found subject is deserialized and its key is cleared before the launch, so
            // the next OnCreate finds nothing and the subject opens only once.
            Observable.Return(Preferences.User.GetString(PreventionSubjectKey))
                         .Where(json => !string.IsNullOrEmpty(json))
                         .Select(json =>JsonConvert.DeserializeObject<PreventionSubject>(json))
                         .Do(_ => Preferences.User.SetString(PreventionSubjectKey, null))
                         .Subscribe(subject =>
            {
                 PreventionSubjectActivity.Launch(Activity, subject, false);
            });

            //Properties
            PreventionSubjectAdapter = new PreventionSubjectAdapter();
            // Both adapters exist before OnViewCreated attaches them and before the activation
            // block subscribes their AddData methods.
            PreventionToolAdapter = new PreventionToolAdapter();

            //WhenActivated
            this.WhenActivated(d =>
            {
                //PreventionSubjects
                this.WhenAnyValue(f => f.ViewModel.SubjectList)
                    .Where(subjects => subjects != null)
                    .Subscribe(PreventionSubjectAdapter.AddData).DisposeWith(d);

                //PreventionTools
                this.WhenAnyValue(f => f.ViewModel.PreventionToolViewModelList)
                    .Where(tools => tools != null)
                    .Subscribe(PreventionToolAdapter.AddData).DisposeWith(d);

                //BannerToolEnabled
                this.OneWayBind(ViewModel, vm => vm.BannerToolEnabled, f => f.BannerToolWrapperRelativeLayout.Visibility,
                                bannerEnabled => bannerEnabled ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Invisible).DisposeWith(d);

                // Invisible rather than Gone, so the banner keeps its space when disabled.
                this.OneWayBind(ViewModel, vm => vm.BannerToolEnabled, f => f.BannerToolTitleTextView.Visibility,
                                bannerEnabled => bannerEnabled ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Invisible).DisposeWith(d);

                //Header Info
                this.OneWayBind(ViewModel, vm => vm.ProfileHeader.NameLabel, f => f.NameTextView.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.ProfileHeader.AddressLabel, f => f.AddressTextView.Text).DisposeWith(d);

                // Runs GetPreventionTools once on each activation; the single Unit fires the
                // command immediately.
                Observable.Return(Unit.Default)
                          .InvokeCommand(ViewModel.GetPreventionTools).DisposeWith(d);
            });
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment host adds the returned view to the
            // container itself.
            return inflater.Inflate(Resource.Layout.fragment_overview_profile, container, false);

        }

        public override void OnViewCreated(Android.Views.View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            //UI
            this.WireUpControlsLocal(view);

            //UI Configuration
            Toolbar.SetNavigationIcon(Resource.Drawable.icn_back);
            // The title goes into ToolbarTitle, and the action bar's own title is hidden below.
            ToolbarTitle.Text = "Mijn profiel";

            (Activity as AppCompatActivity).SetSupportActionBar(Toolbar);
            (Activity as AppCompatActivity).SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            (Activity as AppCompatActivity).SupportActionBar.SetDisplayShowTitleEnabled(false);

            // Snaps the horizontal tool banner so that scrolling settles with an item aligned at
            // its start.
            new StartSnapHelper().AttachToRecyclerView(BannerToolRecyclerView);
            BannerToolRecyclerView.SetLayoutManager(new LinearLayoutManager(Activity, LinearLayoutManager.Horizontal, false));
            BannerToolRecyclerView.SetAdapter(PreventionToolAdapter);

            PreventionSubjectRecyclerView.SetLayoutManager(new LinearLayoutManager(Activity, LinearLayoutManager.Vertical, false));
            PreventionSubjectRecyclerView.SetAdapter(PreventionSubjectAdapter);
        }

        private void OnPreventionToolClick(object sender, int e)
        {
            // e is the adapter position, used to index the view model's list whose contents were
            // handed to the adapter.
            ToolActivity.Launch(Activity, ViewModel.PreventionToolViewModelList[e].PreventionTool);
        }

        private void OnPreventionSubjectClick(object sender, int e)
        {
            // PreventionSubjectAdapter keeps the SubjectList reference passed to AddData, so e
            // indexes the same list the row was bound from.
            PreventionSubjectActivity.Launch(Activity, ViewModel.SubjectList[e].PreventionSubject, false);
        }

        private void OnProfileDetailsClick(object sender, EventArgs e)
        {
            MainActivity.ShowProfileDetailsFragment();
        }


        public override void OnResume()
        {
            base.OnResume();
            // Adding handlers here and removing them in OnPause keeps each handler attached at
            // most once, and only while the fragment is resumed.
            PreventionToolAdapter.ItemClick += OnPreventionToolClick;
            PreventionSubjectAdapter.ItemClick += OnPreventionSubjectClick;

            ProfileDetailsLinearLayout.Click += OnProfileDetailsClick;

            // Tracked on every resume, so returning to this screen is tracked again.
            FirebaseHelper.TrackScreen(Screen.Profile);
        }

        public override void OnPause()
        {
            base.OnPause();
            PreventionToolAdapter.ItemClick -= OnPreventionToolClick;
            PreventionSubjectAdapter.ItemClick -= OnPreventionSubjectClick;
			
			ProfileDetailsLinearLayout.Click -= OnProfileDetailsClick;
        }

        private void HandleOpenNotificationMessage(IInteractionContext<Unit, Unit> context)
        {
            StartActivity(new Intent(Activity, typeof(NotificationActivity)));

            // Setting the output completes the interaction for the view model that raised it.
            context.SetOutput(Unit.Default);
        }
    }
}
