/*
 * Forwards the app's analytics calls to the IFirebaseService in the locator. The service is looked
 * up again on every call, so one registered later is picked up, and calls made while none is
 * registered are dropped by the null-conditional. The theme and step helpers fix the category and
 * item arguments: theme events pass "theme" with the subject id, and step events pass the subject
 * id as category with the step id as item.
 */
using Splat;

namespace SelneNix
{
    /// <summary>
    /// Analytics calls of the app, passed on to the registered IFirebaseService (none: nothing is
    /// tracked).
    /// </summary>
    public static class FirebaseHelper
    {
        private static IFirebaseService Service => Locator.Current.GetService<IFirebaseService>();

        public static void SetUserId(string userId) => Service?.SetUserId(userId);

        public static void TrackEvent(FirebaseEventName eventName, string itemCategory = "", string itemName = "", int value = 0) =>
            Service?.TrackEvent(eventName, itemCategory, itemName, value);

        public static void TrackScreen(string screenName) => Service?.TrackScreen(screenName);

        /// <summary>
        /// screen.ToString() yields the enum member's name, which is sent as the screen name.
        /// </summary>
        public static void TrackScreen(Screen screen, string screenClassOverride = null) => Service?.TrackScreen(screen.ToString(), screenClassOverride);

        public static void TrackThemeEvent(FirebaseEventName eventName, int subjectId) =>
            Service?.TrackEvent(eventName, "theme", subjectId.ToString());

        /// <summary>
        /// The double variant carries a fractional value such as progress; TrackEvent takes only an
        /// int.
        /// </summary>
        public static void TrackThemeProgressionEvent(FirebaseEventName eventName, int subjectId, double progress) =>
            Service?.TrackEventDouble(eventName, "theme", subjectId.ToString(), progress);

        public static void TrackStepEvent(FirebaseEventName eventName, int subjectId, int stepId) =>
            Service?.TrackEvent(eventName, subjectId.ToString(), stepId.ToString());

        public static void TrackStepReminderEvent(FirebaseEventName eventName, int subjectId, int stepId, double days) =>
            Service?.TrackEventDouble(eventName, subjectId.ToString(), stepId.ToString(), days);
    }
}
