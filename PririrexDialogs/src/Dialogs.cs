/*
 * Puts an alert builder and a progress HUD behind one facade, which callers reach through a lazily
 * created shared instance or by passing their own implementations. Every alert method starts from
 * CreateAlert, which gets a fresh alert from the builder and applies only the settings the caller
 * supplied. The caller then adds buttons, disables cancelling if asked and calls Show. The Async
 * variants turn the callback-based alert into a Task<int> through a TaskCompletionSource that a
 * button callback or the cancel action completes. The HUD methods pass their arguments straight to
 * the progress HUD.
 */
using System;
using System.Threading.Tasks;
using Splat;

namespace Pririrex.Dialogs
{
    public class Dialogs
    {
        /// <summary>
        /// The shared instance is built on first access with both constructor arguments null, so
        /// both dependencies are resolved from the Splat locator at that moment and kept in
        /// readonly fields from then on.
        /// </summary>
        public static Dialogs Instance => _instance.Value;

        private static Lazy<Dialogs> _instance { get; } = new Lazy<Dialogs>(() => new Dialogs());

        /// <summary>
        /// Button identifiers used as ints; the Async methods complete with AlertButtonNeutral (-3)
        /// when the user cancels the alert instead of pressing a button.
        /// </summary>
        public const int AlertButtonPositive = -1;
        public const int AlertButtonNegative = -2;
        public const int AlertButtonNeutral = -3;

        /// <summary>
        /// Receives the index that the alert implementation reports for the pressed button.
        /// </summary>
        public delegate void AlertButtonAction(int buttonIndex);

        protected readonly IAlertBuilder AlertBuilder;

        protected readonly IProgressHUD ProgressHUD;

        /// <summary>
        /// Each dependency falls back to the Splat locator only when its argument is null, so
        /// either one can be supplied on its own.
        /// </summary>
        public Dialogs(
            IAlertBuilder alertBuilder = null,
            IProgressHUD progressHUD = null)
        {
            AlertBuilder = alertBuilder ?? Locator.Current.GetService<IAlertBuilder>();
            ProgressHUD = progressHUD ?? Locator.Current.GetService<IProgressHUD>();
        }

        #region Alerts

        /// <summary>
        /// Title, message and the neutral button are applied only when non-null, so the
        /// implementation's defaults stand otherwise. The alert is returned unshown, so callers can
        /// add more buttons before Show.
        /// </summary>
        public IAlert CreateAlert(
            string title = null,
            string message = null,
            string button = null,
            AlertButtonAction action = null,
            bool cancelable = true)
        {
            var alert = AlertBuilder.Create();
            
            if (title != null)
            {
                alert.SetTitle(title);
            }
            
            if (message != null)
            {
                alert.SetMessage(message);
            }

            if (button != null)
            {
                alert.SetNeutralButton(button, action);
            }

            // SetCancelable is called only to turn cancelling off; with true the implementation's
            // own default stands.
            if (cancelable != true)
            {
                alert.SetCancelable(cancelable);
            }

            return alert;
        }

        public void ShowAlert(
            string title = null,
            string message = null,
            string button = null,
            AlertButtonAction action = null,
            bool cancelable = true)
        {
            this.CreateAlert(title, message, button, action, cancelable).Show();
        }

        /// <summary>
        /// Unlike ShowAlert, the button defaults to "OK" and takes no callback, so the task result
        /// is the only way to learn the outcome. For example, pressing the button yields the index
        /// the implementation passes, and cancelling yields -3.
        /// </summary>
        public Task<int> ShowAlertAsync(
            string title = null,
            string message = null,
            string button = "OK",
            bool cancelable = true)
        {
            var tcs = new TaskCompletionSource<int>();
            // Only the title and message go through CreateAlert; the button is added below so that
            // its callback can complete the task.
            var alert = CreateAlert(title, message);

            if (button != null)
            {
                // The button callback completes the task with the index the implementation
                // reports.
                alert.SetNeutralButton(button, buttonIndex => tcs.SetResult(buttonIndex));
            }
            
            if (cancelable != true)
            {
                alert.SetCancelable(cancelable);
            }

            // Cancelling the alert completes the task as the neutral button does.
            alert.SetCancelAction(() => tcs.TrySetResult(AlertButtonNeutral));
            alert.Show();

            // Nothing in this method completes the task; only the alert's callbacks do, so
            // awaiting it waits until the user acts.
            return tcs.Task;
        }

        public void ShowConfirm(
            string title = null,
            string message = null,
            string positiveButton = "OK",
            string neutralButton = "Cancel",
            AlertButtonAction positiveAction = null,
            AlertButtonAction neutralAction = null,
            bool cancelable = true)
        {
            // Passing null for either label leaves that button off the alert.
            var alert = this.CreateAlert(title, message);
            
            if (positiveButton != null)
            {
                alert.SetPositiveButton(positiveButton, positiveAction);
            }

            if (neutralButton != null)
            {
                alert.SetNeutralButton(neutralButton, neutralAction);
            }

            if (cancelable != true)
            {
                alert.SetCancelable(cancelable);
            }

            alert.Show();
        }

        /// <summary>
        /// Follows the same flow as ShowAlertAsync with two buttons. Either button's callback
        /// completes the task with the index the implementation reports, so the result tells which
        /// button was pressed, and cancelling gives -3.
        /// </summary>
        public Task<int> ShowConfirmAsync(
            string title = null,
            string message = null,
            string positiveButton = "OK",
            string neutralButton = "Cancel",
            bool cancelable = true)
        {
            var tcs = new TaskCompletionSource<int>();
            var alert = CreateAlert(title, message);

            if (positiveButton != null)
            {
                alert.SetPositiveButton(positiveButton, buttonIndex => tcs.SetResult(buttonIndex));
            }

            if (neutralButton != null)
            {
                alert.SetNeutralButton(neutralButton, buttonIndex => tcs.SetResult(buttonIndex));
            }

            if (cancelable != true)
            {
                alert.SetCancelable(cancelable);
            }

            // Cancelling the alert completes the task as the neutral button does.
            alert.SetCancelAction(() => tcs.TrySetResult(AlertButtonNeutral));
            alert.Show();

            return tcs.Task;
        }

        /// <summary>
        /// Mirrors ShowConfirm but puts the first button in the negative slot, still labelled "OK"
        /// by default.
        /// </summary>
        public void ShowConfirmNegative(
            string title = null,
            string message = null,
            string negativeButton = "OK",
            string neutralButton = "Cancel",
            AlertButtonAction negativeAction = null,
            AlertButtonAction neutralAction = null,
            bool cancelable = true)
        {
            var alert = this.CreateAlert(title, message);
            
            if (negativeButton != null)
            {
                alert.SetNegativeButton(negativeButton, negativeAction);
            }

            if (neutralButton != null)
            {
                alert.SetNeutralButton(neutralButton, neutralAction);
            }

            if (cancelable != true)
            {
                alert.SetCancelable(cancelable);
            }

            alert.Show();
        }

        /// <summary>
        /// Same as ShowConfirmAsync with the negative slot in place of the positive one.
        /// </summary>
        public Task<int> ShowConfirmNegativeAsync(
            string title = null,
            string message = null,
            string negativeButton = "OK",
            string neutralButton = "Cancel",
            bool cancelable = true)
        {
            var tcs = new TaskCompletionSource<int>();
            var alert = CreateAlert(title, message);

            if (negativeButton != null)
            {
                alert.SetNegativeButton(negativeButton, buttonIndex => tcs.SetResult(buttonIndex));
            }

            if (neutralButton != null)
            {
                alert.SetNeutralButton(neutralButton, buttonIndex => tcs.SetResult(buttonIndex));
            }

            if (cancelable != true)
            {
                alert.SetCancelable(cancelable);
            }

            // Cancelling the alert completes the task as the neutral button does.
            alert.SetCancelAction(() => tcs.TrySetResult(AlertButtonNeutral));
            alert.Show();

            return tcs.Task;
        }

        #endregion

        #region ProgressHUD

        /// <summary>
        /// Each HUD method forwards unchanged; how long the HUD stays visible and how it looks are
        /// left to the IProgressHUD implementation.
        /// </summary>
        public void ShowMessage(string message = null)
        {
            ProgressHUD.Show(message);
        }

        public void ShowProgress(float progress, string message = null)
        {
            ProgressHUD.ShowProgress(progress, message);
        }

        public void ShowInfo(string message = null)
        {
            ProgressHUD.ShowInfo(message);
        }

        public void ShowError(string message = null)
        {
            ProgressHUD.ShowError(message);
        }

        public void ShowSuccess(string message = null)
        {
            ProgressHUD.ShowSuccess(message);
        }

        public void ShowImage(IBitmap bitmap, string message = null)
        {
            ProgressHUD.ShowImage(bitmap, message);
        }

        /// <summary>
        /// Hides only the progress HUD; an alert is dismissed through its own IAlert.
        /// </summary>
        public void Dismiss()
        {
            ProgressHUD.Dismiss();
        }

        #endregion
    }
}
