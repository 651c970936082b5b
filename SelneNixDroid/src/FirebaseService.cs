using Android.Content;
using Android.OS;
using Firebase.Analytics;
using Plugin.CurrentActivity;

namespace SelneNix.Droid
{
    /// <summary>
    /// Analytics through Firebase Analytics.
    /// </summary>
    public class FirebaseService : IFirebaseService
    {
        readonly FirebaseAnalytics firebaseAnalytics;

        public FirebaseService(Context context)
        {
            firebaseAnalytics = FirebaseAnalytics.GetInstance(context);
        }

        public void SetUserId(string userId) => firebaseAnalytics.SetUserId(userId);

        public void SetUserProperty(string name, string value) => firebaseAnalytics.SetUserProperty(name, value);

        public void TrackScreen(string screenName, string screenClassOverride = null)
            => firebaseAnalytics.SetCurrentScreen(CrossCurrentActivity.Current.Activity, screenName, screenClassOverride);

        public void TrackEvent(FirebaseEventName eventName, string itemCategory = "", string itemName = "", int value = 0)
            => TrackEvent(eventName.ToString(), itemCategory, itemName, value);

        public void TrackEvent(string eventName, string itemCategory = "", string itemName = "", int value = 0)
        {
            var bundle = CreateBundle(itemCategory, itemName);
            bundle.PutInt(FirebaseAnalytics.Param.Value, value);
            firebaseAnalytics.LogEvent(eventName, bundle);
        }

        public void TrackEventDouble(FirebaseEventName eventName, string itemCategory = "", string itemName = "", double value = 0d)
        {
            var bundle = CreateBundle(itemCategory, itemName);
            bundle.PutDouble(FirebaseAnalytics.Param.Value, value);
            firebaseAnalytics.LogEvent(eventName.ToString(), bundle);
        }

        static Bundle CreateBundle(string itemCategory, string itemName)
        {
            var bundle = new Bundle();
            bundle.PutString(FirebaseAnalytics.Param.ItemCategory, itemCategory);
            bundle.PutString(FirebaseAnalytics.Param.ItemName, itemName);
            return bundle;
        }
    }
}
