/*
 * Push notification contract: registration is requested, then the outcome arrives through the
 * success or failure callback. Status is an enum whose zero default is Unknown.
 */
using System.Reactive;
using ReactiveUI;
using Splat;

namespace SelneNix
{
    public enum PushNotificationStatus
    {
        Unknown,
        Enabled,
        Disabled
    }

    public interface IPushNotificationService : IReactiveObject, IEnableLogger
    {
        bool RegistrationFinished { get; }

        PushNotificationStatus Status { get; }

        void RegisterForPushNotifications();

        void UnRegisterForPushNotifications();

        /// <summary>
        /// Success callback carrying the device token that GetDeviceToken and HasPushToken relate
        /// to.
        /// </summary>
        void RegistrationSuccess(string deviceToken);

        void RegistrationFailed(string error);

        void SetUserId(int userId);

        void ClearNotifications();

        string GetDeviceToken();

        bool HasPushToken();
    }
}
