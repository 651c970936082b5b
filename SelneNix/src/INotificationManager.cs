/*
 * Contract for checking notifications and acting on notification payloads that carry prevention
 * data, as a reactive, logging-enabled object.
 */
using ReactiveUI;
using Splat;

namespace SelneNix
{
    public interface INotificationManager : IReactiveObject, IEnableLogger
    {
        void CheckForNotifications();

        void HandleNotificationUserData(NotificationUserData<PreventionData> userData);
    }
}
