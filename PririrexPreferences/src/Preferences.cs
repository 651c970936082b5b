using System.Reflection;
using Splat;

namespace Pririrex.Preferences
{
    /// <summary>
    /// Entry point to the preferences the platform registers under the contract ApplicationName.
    /// </summary>
    public static class Preferences
    {
        public static string ApplicationName { get; set; } = Assembly.GetEntryAssembly()?.GetName().Name ?? "Pririrex";

        public static IUserPreferences User => Locator.Current.GetService<IUserPreferences>(ApplicationName);

        public static ISecurePreferences Secure => Locator.Current.GetService<ISecurePreferences>(ApplicationName);
    }
}
