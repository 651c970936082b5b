/*
 * Defines the analytics contract and the named events it can report. A user id and user properties
 * can be set, and screens can be logged. Events are logged by a free-form name or by a
 * FirebaseEventName value, with an optional category, item name and numeric value.
 */
namespace SelneNix
{
    public interface IFirebaseService
    {
        void SetUserId(string userId);
        void SetUserProperty(string name, string value);

        void TrackScreen(string screenName, string screenClassOverride = null);
        void TrackEvent(string eventName, string itemCategory = "", string itemName = "", int value = 0);
        void TrackEvent(FirebaseEventName eventName, string itemCategory = "", string itemName = "", int value = 0);
        /// <summary>
        /// Same shape as the enum overload of TrackEvent, but the value is a double rather than an
        /// int.
        /// </summary>
        void TrackEventDouble(FirebaseEventName eventName, string itemCategory = "", string itemName = "", double value = 0d);
    }

    /// <summary>
    /// Integer values follow declaration order, so RegistrationStarted is 0 and StepReset is 20.
    /// </summary>
    public enum FirebaseEventName
    {
        RegistrationStarted,
        RegistrationCompleted,
        NotificationReceived,
        SelectSubject,
        Contact,
        OpenLink,
        BuyProduct,
        PreventionAdviceRequested,
        QuotationRequested,
        ShowVideo,
        NotificationAnswered,
        NotificationFeedbackGiven,
        ThemeViewed,
        ThemePersonalized,
        ThemeProgressChanged,
        StepViewed,
        StepFinished,
        StepFinishedAlreadyDone,
        StepReminderSet,
        StepSkipped,
        StepReset
    }
}
