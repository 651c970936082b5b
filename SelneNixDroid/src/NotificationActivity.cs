using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.OS;
using Android.Widget;
using ReactiveUI;

namespace SelneNix.Droid
{
    /// <summary>
    /// Asks for the postal code to turn notifications on; closes once the profile is updated.
    /// </summary>
    [Activity(Theme = "@style/Theme.SelneNix.Fullscreen")]
    public class NotificationActivity : BaseActivity<NotificationViewModel>
    {
        public EditText PostalCodeEditText { get; set; }
        public Button AcceptButton { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            ViewModel = new NotificationViewModel();

            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_notification);
            this.WireUpControlsLocal();

            ViewModel.CloseNotificationMessage.RegisterHandler(context =>
            {
                Finish();
                context.SetOutput(Unit.Default);
            });

            this.WhenActivated(d =>
            {
                this.Bind(ViewModel, vm => vm.PostalCode, v => v.PostalCodeEditText.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.AcceptButtonEnabled, v => v.AcceptButton.Enabled).DisposeWith(d);

                AcceptButton.Events().Click
                    .Select(_ => ViewModel.PostUserProfileUpdate)
                    .InvokeCommand(ViewModel.UpdateProfile)
                    .DisposeWith(d);
            });
        }

        protected override void OnResume()
        {
            base.OnResume();
            FirebaseHelper.TrackScreen(Screen.AcceptNotification);
        }
    }
}
