/*
 * Shows the contact and info menu. It creates its MenuViewModel, inflates the layout and fills the
 * control properties. While active, it binds view model texts to views and click streams to
 * handlers. The call, email and WhatsApp handlers each log an analytics event and then start an
 * intent with data from the view model. Privacy and service taps go to the view model, and each
 * resume records a screen view.
 */
using System;
using System.Reactive.Disposables;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using ReactiveUI;
using ReactiveUI.AndroidSupport;
using Pririrex.Dialogs;

namespace SelneNix.Droid
{
    [Activity(Theme = "@style/Theme.SelneNix.Fullscreen",
              ParentActivity = typeof(MainActivity),
              LaunchMode = LaunchMode.SingleTask)]
    public class MenuActivity : BaseActivity<MenuViewModel>
    {
        /// <summary>
        /// WireUpControlsLocal fills these properties by matching each name to a view id in the
        /// layout. A renamed property needs a matching id.
        /// </summary>
        public ImageButton CloseImageButton { get; set; }
        public LinearLayout CallButtonLinearLayout { get; set; }
        public LinearLayout EmailButtonLinearLayout { get; set; }
        public LinearLayout WhatsappButtonLinearLayout { get; set; }
        public TextView TickerTextView { get; set; }
        public TextView MenuDescriptionTextView { get; set; }
        public Button WhatsappButton { get; set; }
        public TextView WhatsappDescriptionTextView { get; set; }
        public TextView CallButtonTextView { get; set; }
        public TextView CallDescriptionTextView { get; set; }
        public TextView EmailButtonTextView { get; set; }
        public TextView EmailDescriptionTextView { get; set; }
        public TextView PrivacyTextView { get; set; }
        public TextView ServiceTextView { get; set; }
        public TextView VersionTextView { get; set; }
        public TextView CopyrightTextView { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // This is set before base.OnCreate so the ReactiveUI base activity and the bindings
            // below already see it.
            ViewModel = new MenuViewModel();

            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.MenuActivity);

            // This must follow SetContentView, because controls are looked up in the inflated
            // layout.
            ControlFetcherMixin.WireUpControlsLocal(this, ReactiveUI.ControlFetcherMixin.ResolveStrategy.Implicit);

            // Everything added to d is disposed on deactivation and registered again on the next
            // activation, so subscriptions don't pile up.
            this.WhenActivated(d =>
            {
                this.OneWayBind(ViewModel, vm => vm.Question, f => f.TickerTextView.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.MenuDescriptionLabel, f => f.MenuDescriptionTextView.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.WhatsappDescriptionLabel, f => f.WhatsappDescriptionTextView.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.AppVersion, f => f.VersionTextView.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.WhatsappButtonText, f => f.WhatsappButton.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.CallButtonText, f => f.CallButtonTextView.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.CallDescriptionLabel, f => f.CallDescriptionTextView.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.EmailButtonText, f => f.EmailButtonTextView.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.EmailDescriptionLabel, f => f.EmailDescriptionTextView.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.ServiceLabel, f => f.ServiceTextView.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.CopyrightLabel, f => f.CopyrightTextView.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.PrivacyLabel, f => f.PrivacyTextView.Text).DisposeWith(d);

                CloseImageButton.Events().Click.Subscribe(CloseImageButtonClick).DisposeWith(d);
                CallButtonLinearLayout.Events().Click.Subscribe(CallButtonLinearLayoutClick).DisposeWith(d);
                EmailButtonLinearLayout.Events().Click.Subscribe(EmailButtonLinearLayoutClick).DisposeWith(d);
                WhatsappButtonLinearLayout.Events().Click.Subscribe( WhatsappButtonLinearLayoutClick).DisposeWith(d);
                PrivacyTextView.Events().Click.Subscribe(_ => ViewModel.PrivacyButtonClick()).DisposeWith(d);
                ServiceTextView.Events().Click.Subscribe(_ => ViewModel.ServiceButtonClick()).DisposeWith(d);
            });
        }

        protected override void OnResume()
        {
            base.OnResume();

            // This runs on every resume, including returning from the dialer or mail app, so one
            // visit can log several screen views.
            FirebaseHelper.TrackScreen(Screen.Menu, null);
        }

        private void CloseImageButtonClick(EventArgs e)
        {
            OnBackPressed();
        }

        private void CallButtonLinearLayoutClick(EventArgs e)
        {
            // The event is logged before StartActivity, so it is recorded even if starting the
            // intent fails.
            FirebaseHelper.TrackEvent(FirebaseEventName.Contact, "", "phone");

            // ActionDial opens the dialer with the number filled in but does not place the call.
            var callIntent = new Intent(Intent.ActionDial, Android.Net.Uri.Parse("tel:" + ViewModel.SupportPhoneNumber));
            // The target starts in a new, cleared task instead of on top of this activity's task.
            callIntent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
            StartActivity(callIntent);
        }

        private void EmailButtonLinearLayoutClick(EventArgs e)
        {
            FirebaseHelper.TrackEvent(FirebaseEventName.Contact, "", "email");

            Intent intent = new Intent(Intent.ActionSend);
            intent.SetType("text/plain");
            intent.SetType("message/rfc822");
            intent.PutExtra(Intent.ExtraEmail, new String[] { ViewModel.SupportEmail });
            intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
            // The chooser lets the user pick a mail app.
            StartActivity(Intent.CreateChooser(intent, "Verstuur Email"));
        }

        private void WhatsappButtonLinearLayoutClick(EventArgs e)
        {
            FirebaseHelper.TrackEvent(FirebaseEventName.Contact, "", "whatsapp");

            try
            {
                var whatsappIntent = new Intent(Intent.ActionMain);
                // A fixed component is targeted instead of letting Android resolve an app, so
                // StartActivity throws when WhatsApp is not installed.
                whatsappIntent.SetComponent(new ComponentName("com.whatsapp", "com.whatsapp.Conversation"));
                whatsappIntent.PutExtra("jid", "31" + ViewModel.WhatsAppNumber + "@s.whatsapp.net");
                whatsappIntent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                StartActivity(whatsappIntent);
            }
            catch (ActivityNotFoundException)
            {
                // Only ActivityNotFoundException is caught here. The user then sees the view
                // model's info text in a dialog.
                Dialogs.Instance.ShowInfo(ViewModel.PersonalProfileNoWhatsapp);
            }
        }
    }
}
