/*
 * Decides at startup whether the app goes to its main flow or to onboarding. Executing GetProfile
 * fetches the profile through the REST client and writes it into ProfileManager.Instance.Profile.
 * While this view model is activated, each later change of that Profile becomes a Navigate
 * request. StartApplication is separate: it waits on NavigationManager's ProfileCompleted flag and
 * passes the flag to the ApplicationInitialized interaction.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using Splat;

namespace SelneNix
{
    public class LoadingViewModel : ReactiveObject, IActivatableViewModel
    {
        private readonly ISelneNixRestClient restClient;

        public ViewModelActivator Activator { get; } = new ViewModelActivator();

        /// <summary>
        /// Raised by StartApplication with the non-null ProfileCompleted value; a view must
        /// register a handler for it.
        /// </summary>
        public readonly Interaction<bool, Unit> ApplicationInitialized = new Interaction<bool, Unit>();

        public readonly Interaction<string, Unit> Navigate = new Interaction<string, Unit>();

        // Intended startup route is navigation from LoadingViewModel -> onboardingpage OR LoadingViewModel -> mainpage
        // The interactions Navigate & ApplicationInitialized are created to this end

        public readonly ReactiveCommand<Unit, Unit> StartApplication;

        public readonly ReactiveCommand<Unit, UserProfile> GetProfile;

        public LoadingViewModel()
        {
            restClient = Splat.Locator.Current.GetService<ISelneNixRestClient>();

            StartApplication = ReactiveCommand.CreateFromObservable(
                () => DoStartApplication()
            );

            GetProfile = ReactiveCommand.CreateFromObservable(
                () => restClient.GetProfile()
            );

            // Each profile returned by GetProfile is assigned to the shared ProfileManager, and
            // that assignment is what the activation pipeline below reacts to.
            GetProfile.BindTo(ProfileManager.Instance, pm => pm.Profile);

            this.WhenActivated(d =>
            {

                // Skip(1) drops the value WhenAnyValue emits on subscription, so only a profile
                // set after activation navigates. A profile counts only if it is non-null with a
                // non-empty FirstName, so a profile with an empty FirstName sends ShowOnBoarding.
                ProfileManager.Instance
                    .WhenAnyValue(pm => pm.Profile)
                    .Skip(1)
                    .Select(profile => profile != null && !string.IsNullOrEmpty(profile.FirstName))
                    .Select(hasProfile => hasProfile ? "StartApplication" : "ShowOnBoarding")
                    .HandleInteraction(this.Navigate)
                    .DisposeWith(d);
            });
        }

        /// <summary>
        /// Emits nothing until ProfileCompleted is non-null. Switch keeps only the interaction for
        /// the latest value, so a newer value unsubscribes from the previous pending handler.
        /// </summary>
        private IObservable<Unit> DoStartApplication()
        {
            return NavigationManager.Instance
                .WhenAnyValue(nm => nm.ProfileCompleted)
                .Where(profileCompleted => profileCompleted != null)
                .Select(profileCompleted =>
                {
                    return this.ApplicationInitialized.Handle(profileCompleted.Value);
                })
                .Switch();
        }
    }
}
