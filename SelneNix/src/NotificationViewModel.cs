/*
 * Asks for a postal code, updates the user's profile with it, and then signs the user up for push
 * notifications. Typing into PostalCode validates it and toggles the accept button. A view
 * executes UpdateProfile with PostUserProfileUpdate, which is seeded from the current
 * ProfileManager profile. On success the returned profile replaces the shared one, push
 * registration runs and CloseNotificationMessage asks the view to close. Failures show an error
 * dialog, and a loading dialog covers the request.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using Pririrex.Dialogs;
using ReactiveUI;
using Splat;

namespace SelneNix
{
    public class NotificationViewModel : ReactiveObject, IActivatableViewModel
    {
        private readonly ISelneNixRestClient restClient;
        private readonly IPushNotificationService notificationService;

        public ViewModelActivator Activator { get; } = new ViewModelActivator();

        /// <summary>
        /// Seeded from the profile held at construction; within this class only PostalCode is set
        /// on it.
        /// </summary>
        public PostUserProfileUpdate PostUserProfileUpdate { get; } = new PostUserProfileUpdate(ProfileManager.Instance.Profile);

        #region Interactions

        public readonly Interaction<Unit, Unit> CloseNotificationMessage = new Interaction<Unit, Unit>();
        private readonly ISecurePreferences securePreferences;

        #endregion

        #region ReactiveCommands

        public readonly ReactiveCommand<PostUserProfileUpdate, UserProfile> UpdateProfile;

        #endregion

        #region ViewModelProperties
        private string _postalCode;

        public string PostalCode
        {
            get { return _postalCode; }
            set { this.RaiseAndSetIfChanged(ref _postalCode, value); }
        }

        private bool _acceptButtonEnabled;

        public bool AcceptButtonEnabled
        {
            get { return _acceptButtonEnabled; }
            set { this.RaiseAndSetIfChanged(ref _acceptButtonEnabled, value); }
        }
        #endregion


        public NotificationViewModel()
        {
            securePreferences = Splat.Locator.Current.GetService<ISecurePreferences>();
            // Set as soon as the view model is constructed, before the user accepts or closes
            // anything.
            securePreferences.SeenAcceptNotificationMessage = true;

            restClient = Splat.Locator.Current.GetService<ISelneNixRestClient>();
            notificationService = Splat.Locator.Current.GetService<IPushNotificationService>();

            UpdateProfile = ReactiveCommand.CreateFromObservable(
                (PostUserProfileUpdate postUserProfile) => restClient.UpdateProfile(postUserProfile)
            );
            // Subscribed in the constructor rather than per activation, so success handling is not
            // tied to the view's activation.
            UpdateProfile.Subscribe(RegistrationComplete);

            this.WhenActivated(d =>
            {
                // WhenAnyValue emits the current value first, so the button starts disabled while
                // PostalCode is null. Only a valid code is written to PostUserProfileUpdate; an
                // invalid edit leaves the last valid code there while the button is disabled.
                this.WhenAnyValue(vm => vm.PostalCode)
                    .Select(ValidatePostalCode)
                    .Do(buttonEnabled =>
                    {
                        if (buttonEnabled)
                        { 
                            PostUserProfileUpdate.SetProperty(ProfileProperty.PostalCode, PostalCode);
                        }
                    })
                    .Subscribe(buttonEnabled =>
                    {
                        AcceptButtonEnabled = buttonEnabled;
                    })
                    .DisposeWith(d);

                UpdateProfile.IsExecuting
                    .Subscribe(HandleUpdateProfileIsExecuting)
                    .DisposeWith(d);

                UpdateProfile.ThrownExceptions
                    .Subscribe(HandleUpdateProfileExceptions)
                    .DisposeWith(d);
            });
        }

        /// <summary>
        /// A null result is ignored. The new profile is stored before RegisterForPushNotifications
        /// runs, and the push service gets its Id before the view is asked to close.
        /// </summary>
        private void RegistrationComplete(UserProfile userProfile)
        {
            if (userProfile != null)
            {

                ProfileManager.Instance.Profile = userProfile;
                ProfileManager.Instance.RegisterForPushNotifications();
                notificationService.SetUserId(userProfile.Id);
                Observable.Return(Unit.Default)
                    .HandleInteraction(this.CloseNotificationMessage);

            }
        }

        /// <summary>
        /// Every failure is logged and then shown as the same required-fields message, whatever the
        /// actual cause.
        /// </summary>
        private void HandleUpdateProfileExceptions(Exception exception)
        {
            this.Log().WarnException("UpdateProfile", exception);
            Dialogs.Instance.ShowError("Vul alle verplichte velden in.");
        }

        /// <summary>
        /// Shows a loading dialog while the request runs and dismisses it on each false value.
        /// </summary>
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

        /// <summary>
        /// Lowercases the value before matching, so "1234 AB" and "1234ab" both pass. The first
        /// digit must be 1-9, the space is optional, and the letter pair may not be sa, sd or ss,
        /// so "0123 ab" and "1234 ss" fail.
        /// </summary>
        private bool ValidatePostalCode(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            else
            {
                string pattern = @"^[1-9][0-9]{3} ?(?!sa|sd|ss)[a-z]{2}$";
                if (Regex.Match(value.ToLower(), pattern).Success)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
