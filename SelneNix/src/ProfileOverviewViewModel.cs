/*
 * Feeds the profile overview from three sources. The header follows ProfileManager's profile. The
 * subject list requests the subjects when the view model is built and rebuilds its view models
 * whenever the subjects or the profile change. The tools list is filled each time
 * GetPreventionTools runs. Activation refreshes the profile and may open the notification message,
 * and the subscriptions made there end on deactivation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using Splat;

namespace SelneNix
{
    /// <summary>
    /// The profile overview: header, subjects with the user's progress, and the tools banner.
    /// </summary>
    public class ProfileOverviewViewModel : ReactiveObject, IActivatableViewModel
    {
        private readonly ISelneNixRestClient restClient;
        private readonly ISecurePreferences securePreferences;

        public ViewModelActivator Activator { get; } = new ViewModelActivator();

        public readonly Interaction<Unit, Unit> OpenNotificationMessage = new Interaction<Unit, Unit>();

        public readonly ReactiveCommand<Unit, List<PreventionTool>> GetPreventionTools;

        private readonly ObservableAsPropertyHelper<List<PreventionSubjectViewModel>> _subjectList;
        public List<PreventionSubjectViewModel> SubjectList => _subjectList.Value;

        private readonly ObservableAsPropertyHelper<List<PreventionToolViewModel>> _preventionToolViewModelList;
        public List<PreventionToolViewModel> PreventionToolViewModelList => _preventionToolViewModelList.Value;

        private readonly ObservableAsPropertyHelper<ProfileHeaderViewModel> _profileHeader;
        public ProfileHeaderViewModel ProfileHeader => _profileHeader.Value;

        public bool BannerToolEnabled { get; }

        public ProfileOverviewViewModel()
        {
            restClient = Locator.Current.GetService<ISelneNixRestClient>();
            securePreferences = Locator.Current.GetService<ISecurePreferences>();

            // Read once, at construction; remote config values that arrive later do not change
            // this instance.
            BannerToolEnabled = Locator.Current.GetService<IRemoteConfigService>().GetBoolSetting(RemoteConfigKey.BannerToolEnabled);

            // Null profiles are skipped, so after the state is cleared the header keeps showing
            // the last profile.
            _profileHeader = ProfileManager.Instance.WhenAnyValue(pm => pm.Profile)
                .Where(profile => profile != null)
                .Select(profile => new ProfileHeaderViewModel(profile))
                .ToProperty(this, vm => vm.ProfileHeader);

            // Each subject is paired with the user's progress on it, again whenever the profile
            // changes.
            _subjectList = restClient.GetPreventionSubjects()
                .Catch((Exception exception) =>
                {
                    // The error is logged and the list completes empty; CombineLatest then never
                    // emits, so SubjectList stays null.
                    this.Log().WarnException(nameof(SubjectList), exception);
                    return Observable.Empty<List<PreventionSubject>>();
                })
                .CombineLatest(ProfileManager.Instance.WhenAnyValue(pm => pm.Profile), (subjects, profile) => subjects
                    .Select(subject => new PreventionSubjectViewModel(subject, profile?.PreventionSubjectProgress?.FirstOrDefault(progress => progress.Id == subject.Id)))
                    .ToList())
                .ToProperty(this, vm => vm.SubjectList);

            // Not executed here, so the tools list stays null until something executes the
            // command; each run replaces the list.
            GetPreventionTools = ReactiveCommand.CreateFromObservable(() => restClient.GetPreventionTools());
            // Logging the errors keeps them away from the default handler, and a failed run leaves
            // the previous list in place.
            GetPreventionTools.ThrownExceptions.Subscribe(exception => this.Log().WarnException(nameof(GetPreventionTools), exception));
            _preventionToolViewModelList = GetPreventionTools
                .Select(tools => tools.Select(tool => new PreventionToolViewModel(tool)).ToList())
                .ToProperty(this, vm => vm.PreventionToolViewModelList);

            // InvokeCommand skips the refresh while the command cannot execute, for example while
            // an earlier refresh is still running.
            this.WhenActivated((CompositeDisposable d) =>
            {
                // The profile (header, progress) is fetched again each time the overview shows.
                Observable.Return(Unit.Default)
                    .InvokeCommand(ProfileManager.Instance.RegisterOrRefreshProfile)
                    .DisposeWith(d);

                // Until the user has seen it, the message asking to accept notifications opens.
                Observable.Return(Unit.Default)
                    .Where(_ => !securePreferences.SeenAcceptNotificationMessage)
                    .HandleInteraction(OpenNotificationMessage)
                    .DisposeWith(d);
            });
        }
    }
}
