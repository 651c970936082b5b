/*
 * Tests app start and onboarding by driving a simulated phone with text commands and checking the
 * text it prints back. Each `Run` returns the screens as text: a header line starting with "=="
 * names an activity, and "\n> " separates the result of one command from the next. `Phone.Last`
 * picks the final screen. State kept in the phone's data folder (a stored token and a cached
 * profile) decides which activity a later start opens, so the first test edits that folder between
 * runs.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace SelneNix.Droid.Tests
{
    public class StartAndOnboardingTests
    {
        [Fact]
        public void FirstStartOnboardsAndLaterStartsOpenTheMainScreen()
        {
            using var phone = new Phone();

            var first = phone.Run(Phone.Onboarding);
            // The first line starting with "==" is the header of the first screen shown, so this
            // checks which activity the start opened.
            Assert.StartsWith("== OnBoardingActivity", first.Split("\n").First(line => line.StartsWith("==")));
            Assert.Contains("[HUD] Laden... (shown, now closed)", first);
            // Once onboarding is done, the last screen reached is the notification activity, not
            // the main screen.
            Assert.Contains("== NotificationActivity", Phone.Last(first));

            // A new start on the same folder: the API stand-in reads back the user it kept there.
            phone.Dispose();
            // A fresh phone on the first one's data folder, created after that one is disposed,
            // sees only what was persisted to disk.
            using var again = new Phone(phone.DataFolder);
            var later = again.Run();
            Assert.StartsWith("== MainActivity", later.Split("\n").First(line => line.StartsWith("==")));
            Assert.Contains("NameTextView TextView \"Jan\"", later);
            Assert.Contains("tool_title TextView \"Brandveiligheidscheck\"", later);

            // A profile whose registration is not completed, here the cached one the fetch starts with, reopens onboarding.
            var cached = Path.Combine(phone.DataFolder, "blobcache-secure", "Profile.json");
            // The replacement needs the exact compact form "registrationCompleted":true in the
            // file; if the JSON were written with spaces, nothing would change and the assertion
            // below would fail.
            File.WriteAllText(cached, File.ReadAllText(cached).Replace("\"registrationCompleted\":true", "\"registrationCompleted\":false"));
            var incomplete = again.Run();
            Assert.StartsWith("== OnBoardingActivity", incomplete.Split("\n").First(line => line.StartsWith("==")));

            // A session the server no longer knows (401) clears the stored token, so the start after it onboards.
            again.Api.Users.Clear();
            // This run is the one that receives the 401 and clears the token, so its own start
            // screen is not checked; only the next start is.
            again.Run();
            Assert.StartsWith("== OnBoardingActivity", again.Run().Split("\n").First(line => line.StartsWith("==")));
        }

        [Fact]
        public void SlidesValidateTheirFieldAndConsentEnablesNext()
        {
            using var phone = new Phone();

            // Command i produces screens[i] below: 1 opens the name slide, 3 and 5 press Next on
            // the name slide, 6 goes back from the email slide, 10 reaches the consent slide and
            // 13 ticks the box.
            var output = phone.Run("tap StartButton", "type InputEditText J", "tap NextButton", "type InputEditText Jan", "tap NextButton",
                "tap BackImageView", "tap NextButton", "type InputEditText jan@", "type InputEditText jan@example.nl", "tap NextButton",
                "tap DescriptionTextView privacyreglement", "tap NextButton", "check ComplianceCheckBox");
            // Splitting on the prompt leaves screens[0] as the output before any command, so each
            // index matches the command with that number.
            var screens = output.Split("\n> ");

            Assert.Contains("error \"Naam is verplicht\"", screens[1]);
            Assert.Contains("NextButton Button \"Volgende\" (disabled)", screens[1]);
            Assert.Contains("error \"Naam moet minimaal 2 karakters zijn\"", screens[2]);
            // "J" fails the minimum length, so pressing Next is refused rather than moving on.
            Assert.Contains("(NextButton is disabled)", screens[3]);
            Assert.DoesNotContain("(disabled)", screens[4]);
            Assert.Contains("error \"E-mailadres is verplicht\"", screens[5]);
            // After going back (command 6), the name typed earlier is still shown and no error is
            // left over.
            Assert.Contains("InputEditText TextInputEditText \"Jan\"", screens[6]);
            Assert.DoesNotContain("error", screens[6]);
            Assert.DoesNotContain("(disabled)", screens[6]);
            Assert.Contains("error \"Ongeldig e-mailadres\"", screens[8]);
            Assert.Contains("ComplianceCheckBox CheckBox \"Ik ga akkoord met het privacyreglement\" [ ]", screens[10]);
            Assert.Contains("[intent] Intent { act=android.intent.action.VIEW dat=https://www.selnenix.example/privacy }", screens[11]);
            // Without the consent ticked, Next stays refused on the last slide; ticking it
            // (command 13) enables it.
            Assert.Contains("(NextButton is disabled)", screens[12]);
            Assert.DoesNotContain("(disabled)", screens[13]);
        }

        [Fact]
        public void FailedRegistrationAsksForTheRequiredFields()
        {
            // The app is pointed at a local port where the registration request fails, which makes
            // onboarding end in the error toast.
            using var phone = new Phone { ApiUrl = "http://127.0.0.1:9" };

            var output = phone.Run(Phone.Onboarding);

            // The error text appears on the last screen, and that screen is still the onboarding
            // activity, so the flow stops rather than moving on.
            Assert.Contains("[HUD] Vul alle verplichte velden in.", Phone.Last(output));
            Assert.StartsWith("== OnBoardingActivity", Phone.Last(output));
        }
    }
}
