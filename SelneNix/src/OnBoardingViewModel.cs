/*
 * Submits the profile collected during onboarding as a new registration. A view executes
 * UpdateProfile with PostUserProfileUpdate, which starts empty; the command calls RegisterProfile,
 * not an update call. On success the onboarding-seen flag is saved, the profile becomes
 * ProfileManager's current one and a registration event is tracked. Failures show an error dialog,
 * and a loading dialog covers the request.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using Pririrex.Dialogs;
using Splat;

namespace SelneNix
{
    public class OnBoardingViewModel : ReactiveObject, IActivatableViewModel
    {
        private readonly ISelneNixRestClient restClient;

        private readonly ISecurePreferences securePreferences;

        public ViewModelActivator Activator { get; } = new ViewModelActivator();

        public readonly ReactiveCommand<PostUserProfileUpdate, UserProfile> UpdateProfile;

        public PostUserProfileUpdate PostUserProfileUpdate { get; } = new PostUserProfileUpdate();

        public OnBoardingViewModel()
        {

            restClient = Splat.Locator.Current.GetService<ISelneNixRestClient>();
            securePreferences = Splat.Locator.Current.GetService<ISecurePreferences>();


            UpdateProfile = ReactiveCommand.CreateFromObservable(
                (PostUserProfileUpdate postUserProfile) => restClient.RegisterProfile(postUserProfile)
            );

            // Subscribed in the constructor rather than per activation, so success handling is not
            // tied to the view's activation.
            UpdateProfile.Subscribe(RegistrationComplete);

            this.WhenActivated(d =>
            {
                UpdateProfile.IsExecuting
                    .Subscribe(HandleUpdateProfileIsExecuting)
                    .DisposeWith(d);

                UpdateProfile.ThrownExceptions
                    .Subscribe(HandleUpdateProfileExceptions)
                    .DisposeWith(d);
            });
        }

        private void RegistrationComplete(UserProfile userProfile)
        {
            // A null result leaves the onboarding flag and the shared profile untouched.
            if (userProfile != null)
            {
                securePreferences.SeenOnBoarding = true;
                // While a LoadingViewModel is activated, this assignment triggers its navigation,
                // which goes to StartApplication when FirstName is non-empty.
                ProfileManager.Instance.Profile = userProfile;

                FirebaseHelper.TrackEvent(FirebaseEventName.RegistrationCompleted, "", "", 0);

            }
        }

        /// <summary>
        /// Every failure is logged and then shown as the same required-fields message, as in
        /// NotificationViewModel.
        /// </summary>
        private void HandleUpdateProfileExceptions(Exception exception)
        {
            this.Log().WarnException("UpdateProfile", exception);
            Dialogs.Instance.ShowError("Vul alle verplichte velden in.");
        }

        private void HandleUpdateProfileIsExecuting(bool executing)
        {
            if (executing)
            {
                Dialogs.Instance.ShowMessage("Laden...");
            }
            else
            {
                Dialogs.Instance.Dismiss();
            }
        }
    }
}
