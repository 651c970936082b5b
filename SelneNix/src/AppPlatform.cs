namespace SelneNix
{
    /// <summary>
    /// Platform the app runs on; Droid is a second name of Android.
    /// </summary>
    public enum AppPlatform
    {
        Android,
        iOS,
        Droid = Android
    }
}
