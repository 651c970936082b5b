using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Firebase.RemoteConfig;

namespace SelneNix.Droid
{
    /// <summary>
    /// Settings from Firebase Remote Config under the RemoteConfigKey member names, falling back to
    /// the defaults given; IsFetching is true until the first fetch has ended.
    /// </summary>
    public class RemoteConfigService : IRemoteConfigService
    {
        readonly BehaviorSubject<bool> isFetching = new BehaviorSubject<bool>(true);

        public IObservable<bool> IsFetching => isFetching;

        FirebaseRemoteConfig RemoteConfig => FirebaseRemoteConfig.Instance;

        public RemoteConfigService(IDictionary<string, object> defaults)
        {
            RemoteConfig.SetDefaults(defaults);

            // 3600 is the cache expiration in seconds, so a fetch within the hour returns cached
            // values. ActivateFetched runs only on success. Finally clears IsFetching on success
            // and on failure, and the empty error handler keeps fetch errors from being thrown.
            Observable.FromAsync(() => RemoteConfig.FetchAsync(3600))
                .Do(_ => RemoteConfig.ActivateFetched())
                .Finally(() => isFetching.OnNext(false))
                .Subscribe(_ => { }, _ => { });
        }

        public bool HasSetting(string prefix, string setting) => RemoteConfig.GetKeysByPrefix(prefix).Contains(setting);

        /// <summary>
        /// The long is narrowed in the default unchecked context, so a value outside the int range
        /// keeps only its low 32 bits.
        /// </summary>
        public int GetIntSetting(RemoteConfigKey key) => (int)RemoteConfig.GetLong(key.ToString());

        public string GetStringSetting(RemoteConfigKey key) => GetStringSetting(key.ToString());

        public string GetStringSetting(string setting) => RemoteConfig.GetString(setting);

        public bool GetBoolSetting(RemoteConfigKey key) => GetBoolSetting(key.ToString());

        public bool GetBoolSetting(string setting) => RemoteConfig.GetBoolean(setting);
    }
}
