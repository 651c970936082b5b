/*
 * Shows one prevention subject's steps, split into open and finished lists, along with labels
 * built from remote config templates. RefreshPreventionSubjectProgress fetches progress from the
 * REST client, and each result goes through HandleProgress, which replaces Progress, OpenSteps and
 * FinishedSteps. StartPreventionSubject records an analytics event and posts the subject start,
 * with a dialog shown for as long as it runs. The two label properties and the progress tracking
 * are wired only inside WhenActivated, so they follow Progress and FinishedSteps only while the
 * view is active. The banner flag and button texts are read once in the constructor.
 */
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using ReactiveUI;
using Splat;
using Pririrex.Dialogs;
using System.Reactive;
using System;
using System.Linq;

namespace SelneNix
{
    public class PreventionSubjectOverviewViewModel : ReactiveObject, IActivatableViewModel
    {
        public readonly PreventionSubjectViewModel PreventionSubjectViewModel;
        /// <summary>
        /// This helper and _othersStepsLabel are only assigned inside WhenActivated, so
        /// FinishedStepsLabel and OthersStepsLabel have no backing helper until the first
        /// activation.
        /// </summary>
        private ObservableAsPropertyHelper<string> _finishedStepsLabel;
        public string FinishedStepsLabel => _finishedStepsLabel.Value;
        private ObservableAsPropertyHelper<string> _othersStepsLabel;
        public string OthersStepsLabel => _othersStepsLabel.Value;
        PreventionSubjectProgress _progress;
        public PreventionSubjectProgress Progress
        {
            get { return _progress; }
            set { this.RaiseAndSetIfChanged(ref _progress, value); }
        }
        List<PreventionSubjectStepViewModel> _openSteps;
        public List<PreventionSubjectStepViewModel> OpenSteps
        {
            get { return _openSteps; }
            set { this.RaiseAndSetIfChanged(ref _openSteps, value); }
        }
        List<PreventionSubjectStepViewModel> _finishedSteps;
        public List<PreventionSubjectStepViewModel> FinishedSteps
        {
            get { return _finishedSteps; }
            set { this.RaiseAndSetIfChanged(ref _finishedSteps, value); }
        }
        string _personalizeButtonText;
        public string PersonalizeButtonText
        {
            get { return _personalizeButtonText; }
            set { this.RaiseAndSetIfChanged(ref _personalizeButtonText, value); }
        }
        string _bannerLabel;
        public string BannerLabel
        {
            get { return _bannerLabel; }
            set { this.RaiseAndSetIfChanged(ref _bannerLabel, value); }
        }
        bool _showBanner;
        public bool ShowBanner
        {
            get { return _showBanner; }
            set { this.RaiseAndSetIfChanged(ref _showBanner, value); }
        }

        /// <summary>
        /// Nothing in this class executes this command, so the step lists stay unset until
        /// something outside runs it.
        /// </summary>
        public readonly ReactiveCommand<Unit, PreventionSubjectProgress> RefreshPreventionSubjectProgress;
        public readonly ReactiveCommand<PreventionSubject, Unit> StartPreventionSubject;

        private readonly IRemoteConfigService remoteConfig;
        private readonly ISelneNixRestClient restClient;

        public ViewModelActivator Activator { get; } = new ViewModelActivator();

        public PreventionSubjectOverviewViewModel(PreventionSubjectViewModel subjectViewModel, bool navigationFromTool = false)
        {
            PreventionSubjectViewModel = subjectViewModel;

            StartPreventionSubject = ReactiveCommand.CreateFromObservable((PreventionSubject subject) => DoStartPreventionSubject(subject));
            // Shows the dialog when IsExecuting turns true and dismisses it when it turns false,
            // so the dialog closes whether the start succeeds or fails.
            StartPreventionSubject.IsExecuting.Subscribe(OnStartPreventionSubjectExecuting);
            StartPreventionSubject.ThrownExceptions.Subscribe(OnStartPreventionSubjectException);

            remoteConfig = Splat.Locator.Current.GetService<IRemoteConfigService>();
            restClient = Splat.Locator.Current.GetService<ISelneNixRestClient>();
            RefreshPreventionSubjectProgress = ReactiveCommand.CreateFromObservable(
                                () => restClient.GetPreventionSubjectProgress(subjectViewModel.PreventionSubject.Id)
                    );

            // A failed refresh is only logged as a warning, and the previous Progress and lists
            // are kept.
            RefreshPreventionSubjectProgress.ThrownExceptions.Subscribe(
                                            exception => this.Log().WarnException(nameof(RefreshPreventionSubjectProgress), exception)
                                        );

            RefreshPreventionSubjectProgress.Subscribe(HandleProgress);

            PersonalizeButtonText = remoteConfig.GetStringSetting(RemoteConfigKey.PersonalizeButton);
            BannerLabel = remoteConfig.GetStringSetting(RemoteConfigKey.BannerLabel);

            // The name is lowercased and spaces become underscores, so a subject named "Fire
            // Safety" is looked up as "banner_fire_safety".
            var bannerSetting = "banner_" + PreventionSubjectViewModel.PreventionSubject.Name.Replace(" ", "_").ToLower();

            // The banner shows when no such key exists under "banner", or when the key exists and
            // is true; after navigation from a tool it is always hidden.
            if (!navigationFromTool)
                ShowBanner = !remoteConfig.HasSetting("banner", bannerSetting) || remoteConfig.GetBoolSetting(bannerSetting);
            else
                ShowBanner = false;

            this.WhenActivated((CompositeDisposable d) =>
            {
                // For example, with 3 finished steps the AverageStepsFinished text gets "3" in
                // place of [NrSteps]; that text then fills [AverageStepsFinished] in the
                // FinishedStepsLabel template, and [Subject] becomes the lowercased subject name.
                this.WhenAnyValue(vm => vm.FinishedSteps.Count)
                    .Select(finished => {
                        switch (finished)
                        {
                            case 1:
                                return remoteConfig.GetStringSetting(RemoteConfigKey.AverageStepFinished);
                            case 0:
                                return remoteConfig.GetStringSetting(RemoteConfigKey.NoAverageStepFinished);
                            default:
                                return remoteConfig.GetStringSetting(RemoteConfigKey.AverageStepsFinished).Replace("[NrSteps]", $"{finished}");
                        }
                    })
                    .Select(substring => remoteConfig.GetStringSetting(RemoteConfigKey.FinishedStepsLabel).Replace("[AverageStepsFinished]", substring).Replace("[Subject]", PreventionSubjectViewModel.PreventionSubject.Name.ToLower()))
                    .ToProperty(this, vm => vm.FinishedStepsLabel, out _finishedStepsLabel)
                    .DisposeWith(d);

                // Same pattern, driven by Progress.AverageStepsFinished: 1 and 0 pick fixed texts,
                // and any other count fills [NrSteps] before being placed at [Steps] in the
                // OthersStepsLabel template.
                this.WhenAnyValue(vm => vm.Progress.AverageStepsFinished)
                    .Select(finished => {
                        switch (finished)
                        {
                            case 1:
                                return remoteConfig.GetStringSetting(RemoteConfigKey.StepFinished);
                            case 0:
                                return remoteConfig.GetStringSetting(RemoteConfigKey.NoAverageStepFinished);
                            default:
                                return remoteConfig.GetStringSetting(RemoteConfigKey.StepsFinished).Replace("[NrSteps]", $"{finished}");
                        }
                    })
                    .Select(substring => remoteConfig.GetStringSetting(RemoteConfigKey.OthersStepsLabel).Replace("[Steps]", substring))
                    .ToProperty(this, vm => vm.OthersStepsLabel, out _othersStepsLabel)
                    .DisposeWith(d);

                // Each change of the progress value while active sends an analytics event carrying
                // the subject id and the new value.
                this.WhenAnyValue(vm => vm.Progress.Progress)
                    .Subscribe(progress =>
                    {
                        FirebaseHelper.TrackThemeProgressionEvent(FirebaseEventName.ThemeProgressChanged, PreventionSubjectViewModel.PreventionSubject.Id, progress);
                    })
                .DisposeWith(d);
            });
        }

        /// <summary>
        /// Skipped steps appear in neither list; every status other than Skipped or Finished counts
        /// as open. Progress without steps gives two empty lists.
        /// </summary>
        private void HandleProgress(PreventionSubjectProgress progress)
        {
            Progress = progress;
            var steps = progress.Steps ?? new List<PreventionSubjectStep>();
            // Every call builds new lists of new step view models instead of updating the old
            // ones, so observers of FinishedSteps.Count see a fresh list each time.
            OpenSteps = new List<PreventionSubjectStepViewModel>(steps.Where((step => step.Status != PreventionSubjectStepStatus.Skipped && step.Status != PreventionSubjectStepStatus.Finished)).Select((step => new PreventionSubjectStepViewModel(PreventionSubjectViewModel.PreventionSubject, step))));
            FinishedSteps = new List<PreventionSubjectStepViewModel>(steps.Where((step => step.Status == PreventionSubjectStepStatus.Finished)).Select((step => new PreventionSubjectStepViewModel(PreventionSubjectViewModel.PreventionSubject, step))));
        }

        private IObservable<Unit> DoStartPreventionSubject(PreventionSubject preventionSubject)
        {
            // The event is recorded before the request, so it is sent even if the start then
            // fails.
            FirebaseHelper.TrackThemeEvent(FirebaseEventName.ThemePersonalized, preventionSubject.Id);
            return restClient.StartPreventionSubjectFlow(preventionSubject).SelectUnit();
        }

        private void OnStartPreventionSubjectExecuting(bool isExecuting)
        {
			if (isExecuting)
			{
				Dialogs.Instance.ShowMessage();
			}
			else
			{
				Dialogs.Instance.Dismiss();
			}
        }

        private void OnStartPreventionSubjectException(Exception exception)
        {
            // The exception's details are dropped; the user only sees this fixed connection alert,
            // which is not awaited.
            Dialogs.Instance.ShowAlertAsync("Verbindingsfout", "Er is een probleem met de verbinding waardoor we je nu niet kunnen helpen.", "OK", true);
        }
    }
}
