/*
 * Reads remote configuration as int, string or bool, by RemoteConfigKey or by raw setting name,
 * and exposes a boolean stream named for fetch activity.
 */
using System;

namespace SelneNix
{
    public interface IRemoteConfigService
    {
        IObservable<bool> IsFetching { get; }

        /// <summary>
        /// Existence check that takes a prefix together with the setting name.
        /// </summary>
        bool HasSetting(string prefix, string setting);
        int GetIntSetting(RemoteConfigKey key);
        string GetStringSetting(RemoteConfigKey key);
        string GetStringSetting(string setting);
        bool GetBoolSetting(RemoteConfigKey key);
        bool GetBoolSetting(string setting);
    }
}
