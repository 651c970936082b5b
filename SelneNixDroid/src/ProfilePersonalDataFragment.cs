/*
 * Fragment for editing personal data: a list of profile fields, an update button, a notifications
 * switch and a privacy link, all driven by a PersonalDataViewModel created in OnCreate.
 * OnCreateView inflates the layout. OnViewCreated then wires the controls, installs the toolbar
 * and gives the list a vertical layout manager. The bindings registered in OnCreate run only while
 * the fragment is activated. OnResume and OnPause switch change tracking on DataList.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Fragment = Android.Support.V4.App.Fragment;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using ReactiveUI;
using ReactiveUI.AndroidSupport;

namespace SelneNix.Droid
{
    public class ProfilePersonalDataFragment : ReactiveFragment<PersonalDataViewModel>
    {
        Toolbar Toolbar { get; set; }
        TextView ToolbarTitle { get; set; }
        ImageButton UpdateProfileButton { get; set; }
        RecyclerView PersonalDataRecyclerView { get; set; }
        Switch NotificationSwitch { get; set; }
        TextView PrivacyTextView { get; set; }
        PersonalDataAdapter Adapter;

        public static ProfilePersonalDataFragment NewInstance()
        {
            return new ProfilePersonalDataFragment();
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // Set before base.OnCreate so the view model already exists when any activation logic,
            // including the WhenActivated bindings below, reads it.
            ViewModel = new PersonalDataViewModel();

            base.OnCreate(savedInstanceState);
            // Makes this fragment take part in the host activity's options menu callbacks.
            HasOptionsMenu = true;
            this.WhenActivated(d =>
            {
                // Each non-null DataList value gets a new PersonalDataAdapter, which is kept in
                // Adapter and installed on the RecyclerView. A null list is skipped, so the
                // previous adapter stays in place.
                this.WhenAnyValue(v => v.ViewModel.DataList)
                    .Where(dataList => dataList != null)
                    .Select(dataList => Adapter = new PersonalDataAdapter(dataList))
                    .Subscribe(adapter => PersonalDataRecyclerView.SetAdapter(adapter))
                    .DisposeWith(d);

                // The button's Enabled state follows CanUpdate on every change.
                this.WhenAnyValue(v => v.ViewModel.CanUpdate)
                    .Subscribe(canUpdate => { UpdateProfileButton.Enabled = canUpdate; })
                    .DisposeWith(d);

                // Clicking the update button executes UpdateProfile.
                this.BindCommand(ViewModel, vm => vm.UpdateProfile, v => v.UpdateProfileButton, nameof(UpdateProfileButton.Click)).DisposeWith(d);

                this.Bind(ViewModel, vm => vm.NotificationsEnabled, v => v.NotificationSwitch.Checked).DisposeWith(d);

                // Each click on the privacy text calls PrivacyButtonClick on the view model until
                // deactivation disposes the subscription.
                PrivacyTextView
                    .Events().Click
                    .Subscribe(x => ViewModel.PrivacyButtonClick())
                    .DisposeWith(d);
            });
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_profile_data, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The control properties are read only after this call, which runs on the view
            // inflated in OnCreateView.
            this.WireUpControlsLocal(view);

            // The host is cast to AppCompatActivity so it can take this fragment's Toolbar as its
            // support action bar, with an up arrow and no built-in title.
            var activity = Activity as AppCompatActivity;
            activity.SetSupportActionBar(Toolbar);
            activity.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            activity.SupportActionBar.SetDisplayShowTitleEnabled(false);

            PersonalDataRecyclerView.SetLayoutManager(new LinearLayoutManager(Activity, LinearLayoutManager.Vertical, false));

        }

        public override void OnResume()
        {
            base.OnResume();
            (Activity as MainActivity).InvalidateOptionsMenu();
            FirebaseHelper.TrackScreen(Screen.PersonalData);
            // Paired with OnPause, so item changes in DataList are tracked only between resume and
            // pause.
            ViewModel.DataList.ChangeTrackingEnabled = true;
        }

        public override void OnPause()
        {
            base.OnPause();
            ViewModel.DataList.ChangeTrackingEnabled = false;
        }
    }
}
