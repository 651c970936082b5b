using System;

namespace Pririrex.Dialogs
{
    /// <summary>
    /// Each setter returns the alert so calls can be chained before Show.
    /// </summary>
    public interface IAlert : IDisposable
    {
        IAlert SetTitle(string title);

        IAlert SetMessage(string message);

        IAlert SetPositiveButton(string label, Dialogs.AlertButtonAction action = null);

        IAlert SetNegativeButton(string label, Dialogs.AlertButtonAction action = null);

        IAlert SetNeutralButton(string label, Dialogs.AlertButtonAction action = null);

        IAlert SetCancelable(bool cancelable);

        /// <summary>
        /// Runs the action when the user cancels the alert (back key, tap outside) instead of
        /// pressing a button.
        /// </summary>
        IAlert SetCancelAction(Action action);
    
        void Show();
        
        void Dismiss();
    }
}
