using Plugin.CurrentActivity;

namespace Pririrex.Dialogs.Droid
{
    /// <summary>
    /// Builds alerts on the activity that is in front when the alert is created.
    /// </summary>
    public class AlertBuilder : IAlertBuilder
    {
        public IAlert Create() => new Alert(CrossCurrentActivity.Current.Activity);
    }
}
