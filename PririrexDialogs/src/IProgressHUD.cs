/*
 * Progress HUD contract that Dialogs forwards its status methods to one-for-one; ShowImage takes a
 * Splat IBitmap, which is why Splat is imported.
 */
using Splat;

namespace Pririrex.Dialogs
{
    public interface IProgressHUD
    {
        void Show(string message = null);
        
        void ShowProgress(float progress, string message = null);
        
        void ShowInfo(string message = null);
        
        void ShowError(string message = null);

        void ShowSuccess(string message = null);

        void ShowImage(IBitmap bitmap, string message = null);
        
        void Dismiss();
    }
}
