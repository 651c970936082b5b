namespace Pririrex.Dialogs.Droid
{
    using Splat;

    /// <summary>
    /// Extension for registering the Android dialogs with the dependency resolver.
    /// </summary>
    public static class IMutableDependencyResolverExtension
    {
        /// <summary>
        /// Registers the Android alert builder and progress HUD used by Dialogs.Instance.
        /// </summary>
        public static void InitializeDialogs(this IMutableDependencyResolver resolver)
        {
            resolver.RegisterLazySingleton<IAlertBuilder>(() => new AlertBuilder());
            resolver.RegisterLazySingleton<IProgressHUD>(() => new ProgressHUD());
        }
    }
}
