using System;
using ReactiveUI;
using Splat;

namespace SelneNix
{
    public class MainViewModel : ReactiveObject, ISupportsActivation
    {
        public ViewModelActivator Activator { get; } = new ViewModelActivator();

        public MainViewModel()
        {

            // Notifications are checked on every activation, not once per instance.
            this.WhenActivated(d =>
            {
                Splat.Locator.Current.GetService<INotificationManager>().CheckForNotifications();
            });
        }
    }
}
