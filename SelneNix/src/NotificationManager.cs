/*
 * Fetches the user's pending notifications and asks about each one in a confirm dialog, strictly
 * one after another. A positive answer starts the notification's flow on the server and then opens
 * its target through Open, which turns ids into NavigationManager interactions on the main thread.
 * HandleNotificationUserData opens a push message's target directly, without asking. An error is
 * logged as a warning and ends that sequence.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Pririrex.Dialogs;
using ReactiveUI;
using Splat;

namespace SelneNix
{
    /// <summary>
    /// Shows the user's pending notifications one by one and opens what an accepted notification
    /// (or a tapped push message) points to: a tool, a step or a subject.
    /// </summary>
    public class NotificationManager : ReactiveObject, INotificationManager
    {
        private readonly ISelneNixRestClient restClient = Locator.Current.GetService<ISelneNixRestClient>();

        public void CheckForNotifications()
        {
            // Defer builds each dialog chain only when Concat subscribes to it, which happens
            // after the previous chain has completed, so only one dialog is shown at a time.
            restClient.GetNotifications()
                .SelectMany(notifications => notifications)
                .Select(notification => Observable.Defer(() => ShowNotification(notification)))
                .Concat()
                .Subscribe(_ => { }, exception => this.Log().WarnException(nameof(CheckForNotifications), exception));
        }

        public void HandleNotificationUserData(NotificationUserData<PreventionData> userData)
        {
            var data = userData.Data;
            // A tool identifier opens the tool and a step reminder opens the step; any other
            // identifier yields an empty observable, so nothing opens.
            var open = userData.Identifier == NotificationUserDataIdentifier.PreventionTool ? Open(data.PreventionToolId, 0, 0)
                : userData.Identifier == NotificationUserDataIdentifier.PreventionSubjectStepReminder ? Open(null, data.PreventionSubjectId, data.PreventionSubjectStepId)
                : Observable.Empty<Unit>();

            open.Subscribe(_ => { }, exception => this.Log().WarnException(nameof(HandleNotificationUserData), exception));
        }

        private IObservable<Unit> ShowNotification(Notification notification) =>
            Observable.Return(notification)
                .ObserveOn(RxApp.MainThreadScheduler)
                .SelectMany(_ => Dialogs.Instance.ShowConfirmAsync(null, notification.Text, notification.YesButtonText, notification.NoButtonText, false))
                .Where(button => button == Dialogs.AlertButtonPositive)
                .SelectMany(_ => restClient.StartNotificationFlow(notification))
                .SelectMany(_ => Open(notification.ToolId, notification.SubjectId, notification.StepId));

        /// <summary>
        /// A tool id wins; otherwise a step id opens that step of the subject, else the subject.
        /// </summary>
        private IObservable<Unit> Open(int? toolId, int subjectId, int stepId)
        {
            if (toolId != null)
            {
                return Observable.Return(toolId.Value).ObserveOn(RxApp.MainThreadScheduler).SelectMany(NavigationManager.Instance.OpenTool.Handle);
            }

            // LastAsync waits for the final list the client emits before completing. First throws
            // when no subject has subjectId, which ends the chain with an error that the
            // subscriber logs.
            var subject = restClient.GetPreventionSubjects().LastAsync()
                .Select(subjects => subjects.First(s => s.Id == subjectId));

            // A stepId of 0 means no step, so for example Open(null, 5, 0) opens subject 5 itself.
            if (stepId == 0)
            {
                return subject.ObserveOn(RxApp.MainThreadScheduler).SelectMany(NavigationManager.Instance.OpenPreventionSubject.Handle);
            }

            // Zip pairs the subject with the step found in that subject's progress; First throws
            // when the progress has no step with stepId.
            return subject
                .Zip(restClient.GetPreventionSubjectProgress(subjectId).LastAsync(), (s, progress) => (subject: s, step: progress.Steps.First(step => step.Id == stepId)))
                .ObserveOn(RxApp.MainThreadScheduler)
                .SelectMany(NavigationManager.Instance.OpenPreventionSubjectStep.Handle);
        }
    }
}
