namespace Pririrex.Preferences.Droid
{
    using Android.Runtime; // for PreserveAttribute
    using Splat;

    /// <summary>
    /// Extension for registering the Android preferences with the dependency resolver.
    /// </summary>
    [Preserve(AllMembers = true)]
    public static class IMutableDependencyResolverExtension
    {
        /// <summary>
        /// Registers the shared preferences as user and secure preferences.
        /// </summary>
        /// <param name="resolver">The dependency resolver.</param>
        public static void InitializePreferences(this IMutableDependencyResolver resolver)
        {
            // Both registrations build separate lazy instances over the same Application.Context
            // and file name, so secure and user settings read and write the same store.
            resolver.RegisterLazySingleton(
                () => new SharedPreferences(Android.App.Application.Context, Pririrex.Preferences.Preferences.ApplicationName),
                typeof(IUserPreferences),
                Pririrex.Preferences.Preferences.ApplicationName);

            resolver.RegisterLazySingleton(
                () => new SharedPreferences(Android.App.Application.Context, Pririrex.Preferences.Preferences.ApplicationName),
                typeof(ISecurePreferences),
                Pririrex.Preferences.Preferences.ApplicationName);
        }
    }
}
