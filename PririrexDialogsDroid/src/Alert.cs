/*
 * Wraps an Android AlertDialog.Builder behind the chainable IAlert interface: every setter
 * configures the builder and returns the same instance, and Show builds and displays the dialog.
 * Button callbacks receive the Dialogs constant for their role instead of Android's own button id.
 * The cancel handler is attached in Show but reads the stored action only when a cancel happens.
 * Dismiss and Dispose close the shown dialog and forget it.
 */
using System;
using Android.App;
using Android.Content;

namespace Pririrex.Dialogs.Droid
{
    /// <summary>
    /// IAlert over Android's AlertDialog; each button reports the Dialogs index of its role.
    /// </summary>
    public class Alert : IAlert
    {
        private readonly AlertDialog.Builder builder;
        private AlertDialog dialog;
        /// <summary>
        /// Read when the cancel event fires, not when Show runs, so calling SetCancelAction after
        /// Show still takes effect.
        /// </summary>
        private Action cancelAction;

        public Alert(Context context)
        {
            builder = new AlertDialog.Builder(context);
        }

        public IAlert SetTitle(string title)
        {
            builder.SetTitle(title);
            return this;
        }

        public IAlert SetMessage(string message)
        {
            builder.SetMessage(message);
            return this;
        }

        public IAlert SetPositiveButton(string label, Dialogs.AlertButtonAction action = null)
        {
            // Android's click arguments are dropped; with a null action the click runs no code of
            // its own.
            builder.SetPositiveButton(label, (sender, e) => action?.Invoke(Dialogs.AlertButtonPositive));
            return this;
        }

        public IAlert SetNegativeButton(string label, Dialogs.AlertButtonAction action = null)
        {
            builder.SetNegativeButton(label, (sender, e) => action?.Invoke(Dialogs.AlertButtonNegative));
            return this;
        }

        public IAlert SetNeutralButton(string label, Dialogs.AlertButtonAction action = null)
        {
            builder.SetNeutralButton(label, (sender, e) => action?.Invoke(Dialogs.AlertButtonNeutral));
            return this;
        }

        public IAlert SetCancelable(bool cancelable)
        {
            builder.SetCancelable(cancelable);
            return this;
        }

        public IAlert SetCancelAction(Action action)
        {
            cancelAction = action;
            return this;
        }

        public void Show()
        {
            // The handler covers cancelling (back press or touch outside, when the builder allows
            // it), not closing through a button.
            dialog = builder.Show();
            dialog.CancelEvent += (sender, e) => cancelAction?.Invoke();
        }

        public void Dismiss()
        {
            // Before Show, or after an earlier Dismiss, dialog is null and nothing happens.
            dialog?.Dismiss();
            dialog = null;
        }

        public void Dispose() => Dismiss();
    }
}
