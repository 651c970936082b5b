/*
 * Shared hub through which view models ask the platform to navigate: each Interaction runs
 * whatever handler the platform registered, and ReactiveUI's Handle throws when none is
 * registered. ProfileCompleted follows ProfileManager's profile.
 */
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;

namespace SelneNix
{
    /// <summary>
    /// Navigation requests the platform handles, and whether the profile is complete (null until a
    /// profile is known).
    /// </summary>
    public class NavigationManager : ReactiveObject
    {
        public static NavigationManager Instance { get; } = new NavigationManager();

        private readonly ObservableAsPropertyHelper<bool?> _profileCompleted;
        public bool? ProfileCompleted => _profileCompleted.Value;

        public readonly Interaction<PreventionSubject, Unit> OpenPreventionSubject = new Interaction<PreventionSubject, Unit>();

        public readonly Interaction<(PreventionSubject subject, PreventionSubjectStep step), Unit> OpenPreventionSubjectStep = new Interaction<(PreventionSubject subject, PreventionSubjectStep step), Unit>();

        public readonly Interaction<int, Unit> OpenTool = new Interaction<int, Unit>();

        public readonly Interaction<Unit, Unit> OpenProfileOverview = new Interaction<Unit, Unit>();

        private NavigationManager()
        {
            // The subscription lasts for the life of the singleton. The profile starts as null, so
            // ProfileCompleted is null until a profile arrives and then equals its
            // RegistrationCompleted.
            _profileCompleted = ProfileManager.Instance
                .WhenAnyValue(pm => pm.Profile)
                .Select(profile => profile == null ? (bool?)null : profile.RegistrationCompleted)
                .ToProperty(this, nm => nm.ProfileCompleted);
        }
    }
}
