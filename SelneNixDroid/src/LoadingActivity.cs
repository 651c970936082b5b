using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Pririrex.Dialogs;
using ReactiveUI;
using Splat;

namespace SelneNix.Droid
{
    /// <summary>
    /// Launcher: without a stored token onboarding starts; with one the profile is fetched and
    /// LoadingViewModel's Navigate picks onboarding or StartApplication, whose ApplicationInitialized
    /// opens the main screen when the profile is complete and onboarding when it is not.
    /// </summary>
    [Activity(MainLauncher = true, NoHistory = true, Theme = "@style/Theme.SelneNix.Fullscreen")]
    public class LoadingActivity : BaseActivity<LoadingViewModel>
    {
        public const string StartApplication = "StartApplication";
        public const string ShowOnBoarding = "ShowOnBoarding";

        public ProgressBar LoadingProgressBar { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            ViewModel = new LoadingViewModel();

            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_loading);
            this.WireUpControlsLocal();

            var securePreferences = Locator.Current.GetService<ISecurePreferences>();

            this.WhenActivated(d =>
            {
                ViewModel.Navigate.RegisterHandler(context =>
                {
                    if (context.Input == StartApplication)
                        Observable.Return(Unit.Default).InvokeCommand(ViewModel.StartApplication).DisposeWith(d);
                    else
                        NavigateTo(context.Input);
                    context.SetOutput(Unit.Default);
                }).DisposeWith(d);

                ViewModel.ApplicationInitialized.RegisterHandler(context =>
                {
                    NavigateTo(context.Input ? StartApplication : ShowOnBoarding);
                    context.SetOutput(Unit.Default);
                }).DisposeWith(d);

                // A 401 clears the stored token: then onboarding starts over.
                ViewModel.GetProfile.ThrownExceptions
                    .Subscribe(exception =>
                    {
                        if (string.IsNullOrEmpty(securePreferences.AccessToken))
                            NavigateTo(ShowOnBoarding);
                        else
                            Dialogs.Instance.ShowError("Er is een probleem met de verbinding.");
                    })
                    .DisposeWith(d);

                if (string.IsNullOrEmpty(securePreferences.AccessToken))
                    NavigateTo(ShowOnBoarding);
                else
                    Observable.Return(Unit.Default).InvokeCommand(ViewModel.GetProfile).DisposeWith(d);
            });
        }

        protected override void OnResume()
        {
            base.OnResume();
            FirebaseHelper.TrackScreen(Screen.Splash);
        }

        void NavigateTo(string target)
        {
            StartActivity(new Intent(this, target == StartApplication ? typeof(MainActivity) : typeof(OnBoardingActivity)));
            Finish();
        }
    }
}
