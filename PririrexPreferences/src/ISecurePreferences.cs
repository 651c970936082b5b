namespace Pririrex.Preferences
{
    /// <summary>
    /// Key-value store for sensitive settings; strings may ask for passcode protection.
    /// </summary>
    public interface ISecurePreferences
    {
        string GetString(string key);

        void SetString(string key, string value, bool passcodeProtected);
    }
}
