/*
 * Boots the Android application once and checks its service wiring, SharedPreferences round trips
 * and the button codes Dialogs reports. The dialog tests build their own Dialogs and never touch
 * the shared application. Each starts a dialog task unawaited, answers it through Host, then
 * awaits it with a five-second limit.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Runtime;
using Pririrex.Dialogs;
using Pririrex.Dialogs.Droid;
using Pririrex.Preferences.Droid;
using SelneNix.Droid;
using Splat;
using Xunit;

namespace SelneNix.Droid.Tests
{
    /// <summary>
    /// The Android parts as SelneNixApplication joins them, in this test process.
    /// </summary>
    public class AppStartTests
    {
        /// <summary>
        /// Lazy makes the data-folder setting and OnCreate happen once, on whichever test reads
        /// Value first, so test order does not matter.
        /// </summary>
        static readonly Lazy<SelneNixApplication> Application = new Lazy<SelneNixApplication>(() =>
        {
            // Set before OnCreate because FileSystem.AppDataDirectory reads SELNENIX_DATA on each
            // access when no folder is assigned. A fresh GUID-named folder keeps files from
            // earlier runs out.
            Environment.SetEnvironmentVariable("SELNENIX_DATA", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "selnenix-droid-" + Guid.NewGuid().ToString("N")));
            var application = new SelneNixApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            application.OnCreate();
            return application;
        });

        [Fact]
        public void OnCreateRegistersEveryServiceTheAppResolves()
        {
            _ = Application.Value;

            foreach (var service in new[]
            {
                typeof(ISelneNixRestClient), typeof(IAppCenterRestClient), typeof(ISecurePreferences), typeof(INotificationManager),
                typeof(IRemoteConfigService), typeof(IPushNotificationService), typeof(IFirebaseService), typeof(IUriService),
                typeof(HttpMessageHandler), typeof(IAlertBuilder), typeof(IProgressHUD)
            })
            {
                // The message names the first service Locator cannot give, since the loop stops at
                // the first failed assert.
                Assert.True(Locator.Current.GetService(service) != null, service.Name + " is not registered");
            }
            // These two are static properties, not Locator services, so they are checked
            // separately.
            Assert.NotNull(Pririrex.Preferences.Preferences.User);
            Assert.NotNull(Pririrex.Preferences.Preferences.Secure);
        }

        [Fact]
        public void SharedPreferencesKeepEachTypeAcrossInstances()
        {
            var domain = "test-" + Guid.NewGuid().ToString("N");
            var preferences = new SharedPreferences(Application.Value, domain);
            preferences.SetBool("bool", true);
            preferences.SetDouble("double", -2.75);
            preferences.SetFloat("float", 1.5f);
            preferences.SetInt("int", 42);
            preferences.SetString("string", "tekst");
            preferences.SetString("removed", "x");
            // A null write must clear the key: the reread below expects null, not the earlier "x".
            preferences.SetString("removed", null);

            // A second instance on the same domain must read what the first stored, so the values
            // cannot live only in the first object.
            var again = new SharedPreferences(Application.Value, domain);
            Assert.True(again.GetBool("bool"));
            Assert.Equal(-2.75, again.GetDouble("double"));
            Assert.Equal(1.5f, again.GetFloat("float"));
            Assert.Equal(42, again.GetInt("int"));
            Assert.Equal("tekst", again.GetString("string"));
            Assert.Null(again.GetString("removed"));
            Assert.Equal(0, again.GetDouble("missing"));
        }

        [Theory]
        [InlineData("Ja", Dialogs.AlertButtonPositive)]
        [InlineData("Nee", Dialogs.AlertButtonNeutral)]
        [InlineData(null, Dialogs.AlertButtonNeutral)]
        public async Task ShowConfirmAsyncReportsThePressedButton(string label, int expected)
        {
            Looper.PrepareMainLooper();
            var dialogs = new Dialogs(new AlertBuilder(), new ProgressHUD());

            var result = dialogs.ShowConfirmAsync("Stap afronden", "Heb je deze stap uitgevoerd?", "Ja", "Nee");
            // Filtering by message and taking the last picks the alert this case opened, even when
            // earlier cases' alerts are still listed.
            var alert = Host.Dialogs.OfType<AlertDialog>().Last(dialog => dialog.Message == "Heb je deze stap uitgevoerd?");
            // No label: the back key cancels the alert.
            if (label == null)
                Host.Back();
            else
                alert.PressButton(label);

            // WaitAsync turns a task that never completes into a timeout failure after five
            // seconds instead of a hung test.
            Assert.Equal(expected, await result.WaitAsync(TimeSpan.FromSeconds(5)));
            Assert.False(alert.IsShowing);
        }

        [Fact]
        public async Task CancelledAlertAndNegativeConfirmCompleteAsNeutral()
        {
            Looper.PrepareMainLooper();
            var dialogs = new Dialogs(new AlertBuilder(), new ProgressHUD());

            foreach (var show in new Func<Task<int>>[] { () => dialogs.ShowAlertAsync("Verbindingsfout"), () => dialogs.ShowConfirmNegativeAsync("Stap overslaan") })
            {
                var result = show();
                Host.Back();
                Assert.Equal(Dialogs.AlertButtonNeutral, await result.WaitAsync(TimeSpan.FromSeconds(5)));
            }
        }
    }
}
