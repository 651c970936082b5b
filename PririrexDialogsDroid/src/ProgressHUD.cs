/*
 * Shows a progress or message overlay as a plain Dialog on the activity in front. All public Show
 * methods go through Present, which first removes any HUD already shown and then builds a layout
 * holding a spinner (busy variants only) and the message text. Busy variants stay until Dismiss is
 * called. Timed variants post their own removal to the main looper after MessageDuration.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Plugin.CurrentActivity;
using Splat;

namespace Pririrex.Dialogs.Droid
{
    /// <summary>
    /// Progress HUD as a small non-cancelable dialog holding a message view. One HUD shows at a
    /// time; info, error and success messages dismiss themselves after a short while.
    /// </summary>
    public class ProgressHUD : IProgressHUD
    {
        /// <summary>
        /// In milliseconds, as PostDelayed expects: timed messages close after 2 seconds.
        /// </summary>
        private const int MessageDuration = 2000;

        private Dialog dialog;

        public void Show(string message = null) => Present(message, true, false);

        public void ShowProgress(float progress, string message = null) => Present(message, true, false);

        public void ShowInfo(string message = null) => Present(message, false, true);

        public void ShowError(string message = null) => Present(message, false, true);

        public void ShowSuccess(string message = null) => Present(message, false, true);

        public void ShowImage(IBitmap bitmap, string message = null) => Present(message, false, true);

        public void Dismiss()
        {
            dialog?.Dismiss();
            dialog = null;
        }

        private void Present(string message, bool busy, bool timed)
        {
            Dismiss();

            var activity = CrossCurrentActivity.Current.Activity;
            var layout = new LinearLayout(activity);
            if (busy)
            {
                layout.AddView(new ProgressBar(activity));
            }
            layout.AddView(new TextView(activity) { Text = message });

            // shown keeps a reference to this particular dialog so the delayed callback can tell
            // whether it is still the current one.
            var shown = dialog = new Dialog(activity);
            dialog.SetContentView(layout);
            // Non-cancelable, so the back key cannot close it; only Dismiss or the timer can.
            dialog.SetCancelable(false);
            dialog.Show();

            if (timed)
            {
                new Handler(Looper.MainLooper).PostDelayed(() =>
                {
                    // If another Present or a Dismiss replaced or cleared the dialog within the
                    // 2000 ms, the callback leaves the newer HUD alone.
                    if (dialog == shown)
                    {
                        Dismiss();
                    }
                }, MessageDuration);
            }
        }
    }
}
