namespace Pririrex.Preferences
{
    /// <summary>
    /// Key-value store for plain user settings.
    /// </summary>
    public interface IUserPreferences
    {
        string GetString(string key);

        void SetString(string key, string value);
    }
}
