/*
 * Keeps a few user settings as reactive properties mirrored in the platform's secure storage, with
 * a Preferences.Secure store as fallback when secure storage fails. The constructor starts an
 * asynchronous load for each property, then watches each property and writes every later change
 * back under its own key. Loads finish after the constructor returns, so readers right after
 * construction see the default values until then. Strings, longs and bools go through their own
 * get and set helpers, and Clear wipes secure storage and blanks the stored token.
 */
using ReactiveUI;
using System;
using System.Reactive.Linq;
using Xamarin.Essentials;
using Preferences = Pririrex.Preferences.Preferences;
using System.Threading.Tasks;

namespace SelneNix
{
    public class SecurePreferences : ReactiveObject, ISecurePreferences
    {
        private string _accessToken;
        public string AccessToken
        {
            get { return _accessToken; }
            set { this.RaiseAndSetIfChanged(ref _accessToken, value); }
        }

        private long _nextMessageOffset;
        public long NextMessageOffset
        {
            get { return _nextMessageOffset; }
            set { this.RaiseAndSetIfChanged(ref _nextMessageOffset, value); }
        }

        private bool _seenProfile;
        public bool SeenProfile
        {
            get { return _seenProfile; }
            set { this.RaiseAndSetIfChanged(ref _seenProfile, value); }
        }

        private bool _seenAcceptNotificationMessage;
        public bool SeenAcceptNotificationMessage
        {
            get { return _seenAcceptNotificationMessage; }
            set { this.RaiseAndSetIfChanged(ref _seenAcceptNotificationMessage, value); }
        }

        private bool _seenOnBoarding;
        public bool SeenOnBoarding
        {
            get { return _seenOnBoarding; }
            set { this.RaiseAndSetIfChanged(ref _seenOnBoarding, value); }
        }

        /// <summary>
        /// These are the storage keys; renaming one makes the stored value unreachable, and the
        /// property starts at its default.
        /// </summary>
        private readonly string accessTokenKey = "accessToken_prod";
        private readonly string nextMessageOffsetKey = "nextMessageOffset_prod";
        private readonly string seenProfileKey = "seenProfile_prod";
        private readonly string seenAcceptNotificationMessageKey = "seenAcceptNotificationMessage_prod";
        private readonly string seenOnBoardingKey = "seenOnBoarding_prod";

        public SecurePreferences()
        {
            // BindTo assigns the loaded value to the property, which also triggers the matching
            // writer set up below.
            Observable.FromAsync(() => GetStringFromStorage(accessTokenKey))
                .BindTo(this, m => m.AccessToken);

            Observable.FromAsync(() => GetLongFromStorage(nextMessageOffsetKey))
                .BindTo(this, m => m.NextMessageOffset);

            Observable.FromAsync(() => GetBoolFromStorage(seenProfileKey))
                .BindTo(this, m => m.SeenProfile);

            Observable.FromAsync(() => GetBoolFromStorage(seenAcceptNotificationMessageKey))
                .BindTo(this, m => m.SeenAcceptNotificationMessage);

            Observable.FromAsync(() => GetBoolFromStorage(seenOnBoardingKey))
                .BindTo(this, m => m.SeenOnBoarding);

            // There is no Skip here because the starting null is already dropped by the filter.
            // Null or empty tokens are never written, so clearing the stored token is left to
            // Clear.
            this.WhenAnyValue(m => m.AccessToken)
                .Where(token => !string.IsNullOrEmpty(token))
                .Select(token => Observable.FromAsync(() => SetStringInStorage(accessTokenKey, token)))
            .Switch().Subscribe();

            // Skip(1) drops the starting value WhenAnyValue emits, so it can't overwrite the stored
            // value while that loads.
            this.WhenAnyValue(m => m.NextMessageOffset)
                .Skip(1)
                .Select(offset => Observable.FromAsync(() => SetLongInStorage(nextMessageOffsetKey, offset)))
            .Switch().Subscribe();

            // As above, the starting false is not written over a stored true.
            this.WhenAnyValue(m => m.SeenProfile)
                .Skip(1)
                .Select(seenProfile => Observable.FromAsync(() => SetBoolInStorage(seenProfileKey, seenProfile)))
            .Switch().Subscribe();

            // In each writer, Switch drops the subscription to an earlier write once a newer value
            // arrives.
            this.WhenAnyValue(m => m.SeenAcceptNotificationMessage)
                .Skip(1)
                .Select(seenAcceptNotificationMessage => Observable.FromAsync(() => SetBoolInStorage(seenAcceptNotificationMessageKey, seenAcceptNotificationMessage)))
            .Switch().Subscribe();

            this.WhenAnyValue(m => m.SeenOnBoarding)
                .Skip(1)
                .Select(seenOnBoarding => Observable.FromAsync(() => SetBoolInStorage(seenOnBoardingKey, seenOnBoarding)))
            .Switch().Subscribe();
        }

        /// <summary>
        /// When secure storage returns empty or throws, the fallback preferences are read.
        /// </summary>
        private async Task<string> GetStringFromStorage(string key)
        {
            // Starts as null, so a throw leaves it empty and the finally block reads the fallback.
            string value = null;
            try
            {
                value = await SecureStorage.GetAsync(key);
            }
            catch (Exception)
            {
                // The fallback below is read in its place.
            }
            finally
            {
                // Runs after a success or a caught throw. A missing or empty secure value, such as
                // null, falls back to Preferences.Secure.GetString.
                if (string.IsNullOrEmpty(value))
                {
                    value = Preferences.Secure.GetString(key);
                }
            }

            return value;
        }

        private async Task SetStringInStorage(string key, string value)
        {
            try
            {
                await SecureStorage.SetAsync(key, value);
            }
            catch (Exception)
            {
                // Only reached when secure storage throws; the value then goes to the fallback
                // store.
                Preferences.Secure.SetString(key, value, false);
            }
        }

        private async Task<long> GetLongFromStorage(string key)
        {
            long value = 0;
            try
            {
                // TryParse sets value to 0 when the text is null or not a number.
                long.TryParse(await SecureStorage.GetAsync(key), out value);
            }
            catch (Exception)
            {
                // The fallback below is read in its place.
            }
            finally
            {
                // Zero covers a missing, unparsable or failed read as well as a stored 0; all of
                // these read the fallback, and a null fallback parses as "0". For example, secure
                // storage holding "42" gives 42 without touching the fallback.
                if (value == 0)
                {
                    long.TryParse(Preferences.Secure.GetString(key) ?? "0", out value);
                }
            }

            return value;
        }

        private async Task SetLongInStorage(string key, long value)
        {
            try
            {
                await SecureStorage.SetAsync(key, value.ToString());
            }
            catch (Exception)
            {
                Preferences.Secure.SetString(key, value.ToString(), false);
            }
        }

        private async Task<bool> GetBoolFromStorage(string key)
        {
            bool value = false;
            bool parsed = false;

            try
            {
                bool.TryParse(await SecureStorage.GetAsync(key), out value);
                // Set even when TryParse fails, as it does for a missing key, so the fallback is
                // read only when secure storage throws.
                parsed = true;
            }
            catch (Exception)
            {
                // The fallback below is read in its place.
            }
            finally
            {
                if (!parsed)
                {
                    // A null fallback parses as "false", giving false.
                    bool.TryParse(Preferences.Secure.GetString(key) ?? "false", out value);
                }
            }

            return value;
        }

        private async Task SetBoolInStorage(string key, bool value)
        {
            try
            {
                await SecureStorage.SetAsync(key, value.ToString());
            }
            catch (Exception)
            {
                Preferences.Secure.SetString(key, value.ToString(), false);
            }
        }

        /// <summary>
        /// Removes every secure storage entry, not just these keys, and blanks only the token in
        /// the fallback store. The in-memory properties keep their values.
        /// </summary>
        public void Clear()
        {
            SecureStorage.RemoveAll();
            Preferences.Secure.SetString(accessTokenKey, null, false);
        }
    }
}
