/*
 * Activatable view model whose only work is to ask the registered INotificationManager to check
 * for notifications each time its view activates.
 */
using System;
using System.Reactive.Disposables;
using ReactiveUI;
using Splat;

namespace SelneNix
{
    public class MainViewModel : ReactiveObject, IActivatableViewModel
    {
        public ViewModelActivator Activator { get; } = new ViewModelActivator();

        public MainViewModel()
        {

            this.WhenActivated((CompositeDisposable d) =>
            {
                Splat.Locator.Current.GetService<INotificationManager>().CheckForNotifications();
            });
        }
    }
}
