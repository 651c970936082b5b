using Android.Support.V4.App;
using Firebase.Iid;
using Firebase.Messaging;
using Pririrex.Preferences;
using ReactiveUI;
using Splat;

namespace SelneNix.Droid
{
    /// <summary>
    /// Push registration through Firebase Cloud Messaging; the device token is the Firebase
    /// instance token, kept in the user preferences so that the choice survives a restart.
    /// </summary>
    public class PushNotificationService : ReactiveObject, IPushNotificationService
    {
        const string DeviceTokenKey = "deviceToken";

        /// <summary>
        /// Each get and set goes to the user preferences rather than a field. It is set to null on
        /// unregister and on failure, which HasPushToken reads as no token.
        /// </summary>
        string DeviceToken
        {
            get => Preferences.User.GetString(DeviceTokenKey);
            set => Preferences.User.SetString(DeviceTokenKey, value);
        }

        bool _registrationFinished;
        public bool RegistrationFinished
        {
            get => _registrationFinished;
            private set => this.RaiseAndSetIfChanged(ref _registrationFinished, value);
        }

        PushNotificationStatus _status;
        public PushNotificationStatus Status
        {
            get => _status;
            private set => this.RaiseAndSetIfChanged(ref _status, value);
        }

        public void RegisterForPushNotifications()
        {
            FirebaseMessaging.Instance.AutoInitEnabled = true;

            // A null or empty token counts as failure. Both branches set RegistrationFinished, so
            // a caller waiting on it always gets an answer.
            var token = FirebaseInstanceId.Instance.Token;
            if (string.IsNullOrEmpty(token))
                RegistrationFailed("No Firebase token");
            else
                RegistrationSuccess(token);
        }

        public void UnRegisterForPushNotifications()
        {
            FirebaseMessaging.Instance.AutoInitEnabled = false;
            // Auto init is switched off first so that a new token is not generated right after the
            // instance ID is deleted.
            FirebaseInstanceId.Instance.DeleteInstanceId();

            DeviceToken = null;
            // RegistrationFinished keeps its last value here.
            Status = PushNotificationStatus.Disabled;
        }

        public void RegistrationSuccess(string deviceToken)
        {
            DeviceToken = deviceToken;
            RegistrationFinished = true;
            Status = PushNotificationStatus.Enabled;
        }

        public void RegistrationFailed(string error)
        {
            this.Log().Warn($"Push registration failed: {error}");
            DeviceToken = null;
            RegistrationFinished = true;
            Status = PushNotificationStatus.Disabled;
        }

        public void SetUserId(int userId) => FirebaseHelper.SetUserId(userId.ToString());

        public void ClearNotifications() => NotificationManagerCompat.From(Android.App.Application.Context).CancelAll();

        public string GetDeviceToken() => DeviceToken;

        public bool HasPushToken() => !string.IsNullOrEmpty(DeviceToken);
    }
}
