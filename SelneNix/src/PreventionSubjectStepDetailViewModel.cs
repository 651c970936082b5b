/*
 * Backs the detail screen of a single step: it renders the step description to HTML, loads dialog
 * texts from remote config and exposes HandleAction. HandleAction routes an action by its type.
 * Button actions ask for confirmation and post the action only after a positive answer.
 * ScheduleReminder shows an alert and then posts a reminder seven days ahead. Any other type
 * completes at once with no dialog or request. Failures anywhere in that pipeline reach
 * DoHandleActionExceptions, which logs them and shows an error alert.
 */
using ReactiveUI;
using Splat;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Reactive;
using Pririrex.Dialogs;
using System;

namespace SelneNix
{
    public class PreventionSubjectStepDetailViewModel : ReactiveObject
    {
        IRemoteConfigService remoteConfig;

        PreventionSubjectStep _preventionSubjectStep;
        public PreventionSubjectStep PreventionSubjectStep
        {
            get { return _preventionSubjectStep; }
            private set { this.RaiseAndSetIfChanged(ref _preventionSubjectStep, value); }
        }

        PreventionSubject _preventionSubject;
        public PreventionSubject PreventionSubject
        {
            get { return _preventionSubject; }
            private set { this.RaiseAndSetIfChanged(ref _preventionSubject, value); }
        }

        string _preventionSubjectStepDescriptionHTML;
        public string PreventionSubjectStepDescriptionHTML
        {
            get { return _preventionSubjectStepDescriptionHTML; }
            set { this.RaiseAndSetIfChanged(ref _preventionSubjectStepDescriptionHTML, value); }
        }

        string _detailFootnoteLabel;
        public string DetailFootnoteLabel
        {
            get { return _detailFootnoteLabel; }
            set { this.RaiseAndSetIfChanged(ref _detailFootnoteLabel, value); }
        }

        string _dialogReminderTitle;
        public string DialogReminderTitle
        {
            get { return _dialogReminderTitle; }
            set { this.RaiseAndSetIfChanged(ref _dialogReminderTitle, value); }
        }

        string _dialogReminderMessage;
        public string DialogReminderMessage
        {
            get { return _dialogReminderMessage; }
            set { this.RaiseAndSetIfChanged(ref _dialogReminderMessage, value); }
        }


        public readonly ReactiveCommand<PreventionSubjectStepActionViewModel, Unit> HandleAction;
        public readonly Interaction<Unit, DateTime> RequestScheduleDateTime = new Interaction<Unit, DateTime>();

        private readonly ISelneNixRestClient restClient;

        public PreventionSubjectStepDetailViewModel(PreventionSubject subject, PreventionSubjectStep step)
        {
            restClient = Splat.Locator.Current.GetService<ISelneNixRestClient>();
            remoteConfig = Splat.Locator.Current.GetService<IRemoteConfigService>();

            PreventionSubjectStep = step;
            PreventionSubject = subject;

            // The description is rendered once here, so a later change to the step does not
            // refresh the HTML.
            PreventionSubjectStepDescriptionHTML = new Template() { Model = PreventionSubjectStep.Description }.GenerateString();

            DetailFootnoteLabel = remoteConfig.GetStringSetting(RemoteConfigKey.DetailFootnoteLabel);
            DialogReminderTitle = remoteConfig.GetStringSetting(RemoteConfigKey.DialogReminderTitle);
            DialogReminderMessage = remoteConfig.GetStringSetting(RemoteConfigKey.DialogReminderMessage);

            HandleAction = ReactiveCommand.CreateFromObservable((PreventionSubjectStepActionViewModel action) => DoHandleAction(action));
            // Without this subscription a failing action would surface through the command's error
            // path with no log or alert.
            HandleAction.ThrownExceptions.Subscribe(DoHandleActionExceptions);
        }

        private IObservable<Unit> DoHandleAction(PreventionSubjectStepActionViewModel action)
        {
            switch (action.PreventionSubjectAction.Type)
            {
                case PreventionSubjectStepActionType.Button:
                    string title;
                    string message;
                    // The request observable is built before the dialog is shown, but it is
                    // subscribed to only through the SelectMany below, after the user confirms.
                    var handlePreventionSubjectStepAction = restClient.HandlePreventionSubjectStepAction(PreventionSubjectStep.Id, new PostPreventionSubjectStepAction(action.PreventionSubjectAction.Id)).SelectUnit();

                    // Four known ids get their own dialog texts. For any other id, e.g. an action
                    // titled "Call GP", the title is used as is and the generic message gets "call
                    // gp" in place of [Action].
                    switch (action.PreventionSubjectAction.Id)
                    {
                        case "finish":
                            title = remoteConfig.GetStringSetting(RemoteConfigKey.DialogPreventionSubjectFinishTitle);
                            message = remoteConfig.GetStringSetting(RemoteConfigKey.DialogPreventionSubjectFinishMessage);
                            break;
                        case "finish_already_done":
                            title = remoteConfig.GetStringSetting(RemoteConfigKey.DialogPreventionSubjectFinishAlreadyDoneTitle);
                            message = remoteConfig.GetStringSetting(RemoteConfigKey.DialogPreventionSubjectFinishAlreadyDoneMessage);
                            break;
                        case "skip":
                            title = remoteConfig.GetStringSetting(RemoteConfigKey.DialogPreventionSubjectSkipActionTitle);
                            message = remoteConfig.GetStringSetting(RemoteConfigKey.DialogPreventionSubjectSkipActionMessage);
                            break;
                        case "reset":
                            title = remoteConfig.GetStringSetting(RemoteConfigKey.DialogPreventionSubjectResetActionTitle);
                            message = remoteConfig.GetStringSetting(RemoteConfigKey.DialogPreventionSubjectResetActionMessage);
                            break;
                        default:
                            title = action.Title;
                            message = remoteConfig.GetStringSetting(RemoteConfigKey.DialogPreventionSubjectStepActionMessage).Replace("[Action]", action.Title.ToLower());
                            break;
                    }

                    // AlertButtonPositive means the user confirmed; any other answer ends the
                    // sequence empty, so no analytics event and no request follow.
                    return Dialogs.Instance.ShowConfirmAsync(title, message, remoteConfig.GetStringSetting(RemoteConfigKey.DialogYes), remoteConfig.GetStringSetting(RemoteConfigKey.DialogNo), false)
                        .ToObservable().Where(res => res == Dialogs.AlertButtonPositive)
                        .Do(_ => { FirebaseStepDetails(action.PreventionSubjectAction.Id); })
                        .SelectMany(_ => handlePreventionSubjectStepAction);

                case PreventionSubjectStepActionType.ScheduleReminder:
                    // Since we don't actually need date selection if you can't configure a date -- remove the dialog/date picker in this case
                    return Dialogs.Instance.ShowAlertAsync(remoteConfig.GetStringSetting(RemoteConfigKey.DialogScheduleReminderTitle), remoteConfig.GetStringSetting(RemoteConfigKey.DialogScheduleReminderMessage), remoteConfig.GetStringSetting(RemoteConfigKey.DialogOk), false)
                        .ToObservable()
                        .Select(_ => DateTime.Now.AddDays(7))
                        .Do(remindAt =>
                        {
                            // remindAt is set to now plus 7 days, and the tracked value is
                            // recomputed against a later DateTime.Now, so it comes out just under
                            // 7.
                            FirebaseHelper.TrackStepReminderEvent(FirebaseEventName.StepReminderSet, PreventionSubject.Id, PreventionSubjectStep.Id, (remindAt - DateTime.Now).TotalDays);
                        })
                        .SelectMany(remindAt =>
                        {
                            // The request for a reminder carries the computed date along with the
                            // action id.
                            return restClient.HandlePreventionSubjectStepAction(PreventionSubjectStep.Id, new PostPreventionSubjectStepAction(action.PreventionSubjectAction.Id, remindAt));
                        }).SelectUnit();
                default:
                    // Any other action type finishes with one Unit, so the command completes
                    // without any request.
                    return Observable.Return(Unit.Default);
            }
        }

        /// <summary>
        /// Sends an analytics event for the four known action ids; any other id records nothing, so
        /// generic button actions are confirmed and posted without an event.
        /// </summary>
        private void FirebaseStepDetails(string id)
        {
            switch (id)
            {
                case "finish_already_done":
                    FirebaseHelper.TrackStepEvent(FirebaseEventName.StepFinishedAlreadyDone, PreventionSubject.Id, PreventionSubjectStep.Id);
                    break;
                case "skip":
                    FirebaseHelper.TrackStepEvent(FirebaseEventName.StepSkipped, PreventionSubject.Id, PreventionSubjectStep.Id);
                    break;
                case "reset":
                    FirebaseHelper.TrackStepEvent(FirebaseEventName.StepReset, PreventionSubject.Id, PreventionSubjectStep.Id);
                    break;
                case "finish":
                    FirebaseHelper.TrackStepEvent(FirebaseEventName.StepFinished, PreventionSubject.Id, PreventionSubjectStep.Id);
                    break;
            }
        }

        private void DoHandleActionExceptions(Exception exception)
        {
            // Logs the error first, then shows a fixed alert without the exception's details.
            this.Log().ErrorException(nameof(HandleAction), exception);
            Dialogs.Instance.ShowAlert("Fout opgetreden", "Er ging iets fout bij het doorgeven van je actie, probeer het later nogmaals.", "OK");
        }
    }
}
