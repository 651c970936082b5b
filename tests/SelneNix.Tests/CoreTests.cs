/*
 * Tests the core app layer against the live in-process API server: registration and token storage,
 * profile refresh, cached reads of subject progress, step actions, message and notification
 * navigation, release lookup, secure preferences and lenient JSON enums. Each test instance calls
 * `CorePlatform.Start` and resolves the REST client from the locator. Most tests register a new
 * profile first. Because the locator, the app singletons and the stored preferences are shared,
 * all tests sit in one xUnit collection, so they do not run in parallel with each other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ReactiveUI;
using Splat;
using Xamarin.Essentials;
using Xunit;

namespace SelneNix.Tests
{
    /// <summary>
    /// xUnit does not run tests in the same collection in parallel, which keeps the shared
    /// singletons and storage from being changed by two tests at once.
    /// </summary>
    [Collection("SelneNix app state")]
    public class CoreTests
    {
        readonly ISelneNixRestClient client;

        public CoreTests()
        {
            // xUnit builds a new instance for each test, so the platform is set up again before
            // every test.
            CorePlatform.Start();
            client = Locator.Current.GetService<ISelneNixRestClient>();
        }

        async Task<UserProfile> Register() =>
            await client.RegisterProfile(new PostUserProfileUpdate("Sanne", "1234 AB", "sanne@example.nl"));

        [Fact]
        public async Task RegisteringStoresTheTokenAndReturnsTheProfile()
        {
            var profile = await Register();

            var securePreferences = Locator.Current.GetService<ISecurePreferences>();
            Assert.Equal("Sanne", profile.FirstName);
            Assert.True(client.HasAccessToken);
            Assert.False(string.IsNullOrEmpty(securePreferences.AccessToken));
            // The token is also written to secure storage under "accessToken_prod".
            Assert.Equal(securePreferences.AccessToken, await SecureStorage.GetAsync("accessToken_prod"));
        }

        [Fact]
        public async Task UpdatedProfileReachesProfileManager()
        {
            await Register();

            await client.UpdateProfile(new PostUserProfileUpdate("Sanne", "5678 CD", "sanne@example.nl"));
            // The profile manager picks up the server's updated profile only after its refresh
            // command runs.
            await ProfileManager.Instance.RegisterOrRefreshProfile.Execute();

            Assert.Equal("5678 CD", ProfileManager.Instance.Profile.PostalCode);
            Assert.True(NavigationManager.Instance.ProfileCompleted);
        }

        [Fact]
        public async Task SubjectProgressIsReadThroughTheCache()
        {
            await Register();

            // The first read has no cached copy and yields one value. The second yields the copy
            // kept by the first and then the fresh one, so it has two values.
            var first = await client.GetPreventionSubjectProgress(2).ToList();
            var second = await client.GetPreventionSubjectProgress(2).ToList();

            Assert.Single(first);
            Assert.Equal(2, second.Count);
            Assert.Equal(3, second[0].Steps.Count);
        }

        [Fact]
        public async Task FinishingAStepRaisesProgress()
        {
            await Register();
            // `LastAsync` skips any cached value and waits for the final one from the server.
            var before = await client.GetPreventionSubjectProgress(1).LastAsync();

            var profile = await client.HandlePreventionSubjectStepAction(before.Steps[0].Id, new PostPreventionSubjectStepAction("finish"));

            // The finish call returns the whole profile, and subject 1 is picked from its progress
            // list.
            var after = profile.PreventionSubjectProgress.Single(progress => progress.Id == 1);
            Assert.True(after.Progress > before.Progress);
            Assert.Equal(PreventionSubjectStepStatus.Finished, after.Steps[0].Status);
        }

        [Fact]
        public async Task MessagesAndNotificationsOpenWhatTheyPointTo()
        {
            await Register();
            var opened = new List<string>();
            var navigation = NavigationManager.Instance;
            // Each handler records what was opened and sets an output so the interaction
            // completes. `using` removes the handler when the test ends.
            using var tool = navigation.OpenTool.RegisterHandler(c => { lock (opened) opened.Add("tool " + c.Input); c.SetOutput(Unit.Default); });
            using var subject = navigation.OpenPreventionSubject.RegisterHandler(c => { lock (opened) opened.Add("subject " + c.Input.Id); c.SetOutput(Unit.Default); });
            using var step = navigation.OpenPreventionSubjectStep.RegisterHandler(c => { lock (opened) opened.Add("step " + c.Input.step.Title); c.SetOutput(Unit.Default); });

            var messages = await client.GetMessages();
            // Notifications are handled asynchronously, so the check below polls for up to ten
            // seconds until three opens are recorded.
            Locator.Current.GetService<INotificationManager>().CheckForNotifications();

            Assert.Equal(InputFormat.PostalCode, messages.Single(message => message.Type == MessageType.Question).InputFormat);
            Assert.True(SpinWait.SpinUntil(() => { lock (opened) return opened.Count == 3; }, TimeSpan.FromSeconds(10)));
            // Sorted because the message and the notifications may open things in any order.
            Assert.Equal(new[] { "step Rookmelders testen", "subject 3", "tool 1" }, opened.OrderBy(o => o));
            // The notification text reached the alert builder, which pressed its positive button
            // and opened the step.
            Assert.Contains("Heb je je rookmelders deze maand al getest?", CorePlatform.Alerts);
        }

        [Fact]
        public async Task AppCenterFindsTheAndroidReleaseOnly()
        {
            var android = await Locator.Current.GetService<IAppCenterRestClient>().GetLatestReleases();

            Assert.Equal(12, android.Id);
            // Release lookup for iOS fails with `InvalidOperationException`; the asserted id 12 is
            // the Android release.
            await Assert.ThrowsAsync<InvalidOperationException>(async () => await new AppCenterRestClient(AppPlatform.iOS).GetLatestReleases());
        }

        [Fact]
        public async Task SecurePreferencesSurviveANewInstance()
        {
            // Setting properties on a throwaway instance is enough to persist them; the next
            // instance loads them back.
            new SecurePreferences { SeenOnBoarding = true, NextMessageOffset = 42 };

            var again = new SecurePreferences();
            // Loading is asynchronous, so the test waits up to five seconds for `SeenOnBoarding`
            // to become true before reading the other value.
            await again.WhenAnyValue(p => p.SeenOnBoarding).Where(seen => seen).FirstAsync().Timeout(TimeSpan.FromSeconds(5));

            Assert.Equal(42, again.NextMessageOffset);
        }

        [Fact]
        public async Task SecurePreferencesFallBackWhenSecureStorageFails()
        {
            // An unreadable store: SecureStorage throws on every read and write.
            FileSystem.AppDataDirectory = Path.Combine(Path.GetTempPath(), "selnenix-unreadable-" + Guid.NewGuid().ToString("N"));
            try
            {
                // A file holding only "{" is not valid JSON, so reading secure storage from this
                // folder fails.
                File.WriteAllText(Path.Combine(FileSystem.AppDataDirectory, "secure-storage.json"), "{");
                new SecurePreferences { AccessToken = "bewaard", NextMessageOffset = 7, SeenOnBoarding = true };

                var again = new SecurePreferences();
                await again.WhenAnyValue(p => p.SeenOnBoarding).Where(seen => seen).FirstAsync().Timeout(TimeSpan.FromSeconds(5));

                // The values written while secure storage was failing still read back through the
                // fallback.
                Assert.Equal("bewaard", again.AccessToken);
                Assert.Equal(7, again.NextMessageOffset);
            }
            finally
            {
                // Restores the default data directory and clears the token kept in the fallback,
                // so later tests in the collection start without it.
                FileSystem.AppDataDirectory = null;
                Pririrex.Preferences.Preferences.Secure.SetString("accessToken_prod", null, false);
            }
        }

        [Theory]
        [InlineData("\"schedule_reminder\"", PreventionSubjectStepActionType.ScheduleReminder)]
        [InlineData("\"Schedule-Reminder\"", PreventionSubjectStepActionType.ScheduleReminder)]
        [InlineData("\"BUTTON\"", PreventionSubjectStepActionType.Button)]
        [InlineData("\"teleport\"", PreventionSubjectStepActionType.Undefined)]
        public void EnumsAreReadLeniently(string json, PreventionSubjectStepActionType expected)
        {
            // Parses a one-field action with the app's serializer settings, so only the handling
            // of the enum value is tested.
            var action = JsonConvert.DeserializeObject<PreventionSubjectAction>("{\"type\":" + json + "}", App.DefaultJsonSerializerSettings());

            Assert.Equal(expected, action.Type);
        }

        [Fact]
        public void NullStaysNullForANullableEnum()
        {
            // A JSON null for a nullable enum stays null and is not turned into `Undefined`.
            Assert.Null(JsonConvert.DeserializeObject<PreventionSubjectStepActionType?>("null", App.DefaultJsonSerializerSettings()));
        }
    }
}
