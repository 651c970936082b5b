/*
 * Keeps the current UserProfile in one shared instance that other classes observe for changes.
 * RegisterOrRefreshProfile fetches the profile through the rest client and writes each result into
 * Profile. A failed fetch is logged and leaves the previous profile in place.
 */
using System;
using System.Reactive;
using ReactiveUI;
using Splat;

namespace SelneNix
{
    /// <summary>
    /// Holds the current user's profile for the whole app.
    /// </summary>
    public class ProfileManager : ReactiveObject, IEnableLogger
    {
        public static ProfileManager Instance { get; } = new ProfileManager();

        private UserProfile _profile;
        public UserProfile Profile
        {
            get { return _profile; }
            set { this.RaiseAndSetIfChanged(ref _profile, value); }
        }

        public readonly ReactiveCommand<Unit, UserProfile> RegisterOrRefreshProfile;

        private ProfileManager()
        {
            // The rest client is looked up each time the command runs, not when the singleton is
            // created.
            RegisterOrRefreshProfile = ReactiveCommand.CreateFromObservable(
                () => Locator.Current.GetService<ISelneNixRestClient>().GetProfile());
            RegisterOrRefreshProfile.BindTo(this, pm => pm.Profile);
            // Subscribing to ThrownExceptions keeps a failed fetch from reaching RxApp's default
            // exception handler.
            RegisterOrRefreshProfile.ThrownExceptions.Subscribe(
                exception => this.Log().WarnException(nameof(RegisterOrRefreshProfile), exception));
        }

        public void RegisterForPushNotifications() =>
            Locator.Current.GetService<IPushNotificationService>().RegisterForPushNotifications();
    }
}
