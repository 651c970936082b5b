/*
 * Goes past the main screen to check the personal-data form's validation and saving, the
 * notification switch across sessions, and the tool screen with its link and image viewer. Chunks
 * are reversed so indexes count back from the last command and do not depend on how many commands
 * ToMainScreen has.
 */
using System.Linq;
using Xunit;

namespace SelneNix.Droid.Tests
{
    public class ProfileAndToolTests
    {
        /// <summary>
        /// Every test here starts from a registered user's main screen.
        /// </summary>
        static string[] Then(params string[] commands) => Phone.ToMainScreen.Concat(commands).ToArray();

        [Fact]
        public void PersonalDataValidatesSavesAndSwitchesPush()
        {
            using var phone = new Phone();

            var output = phone.Run(Then("tap ProfileDetailsLinearLayout", "type PersonalDataRecyclerView 0 A", "type PersonalDataRecyclerView 1 jan@",
                "type PersonalDataRecyclerView 2 0123 AB", "type PersonalDataRecyclerView 0 Piet", "type PersonalDataRecyclerView 1 piet@example.nl",
                "type PersonalDataRecyclerView 2 4321 CD", "tap UpdateProfileButton", "dialog OK", "check NotificationSwitch", "check NotificationSwitch",
                "tap PrivacyTextView", "back"));
            // With thirteen commands after ToMainScreen, index k is the screen after command 13 −
            // k. So 12 is the opened profile, 11 to 9 the three invalid inputs, 7 still disabled
            // while the postal code is invalid, 6 all valid, 5 the saved dialog and 0 the main
            // screen after back.
            var screens = output.Split("\n> ").Reverse().ToArray();

            Assert.Contains("[0] InputLayout TextInputLayout \"VOORNAAM\"  InputEditText TextInputEditText \"Jan\"", screens[12]);
            Assert.Contains("\"VOORNAAM\" error \"Naam moet minimaal 2 karakters zijn\"", screens[11]);
            Assert.Contains("UpdateProfileButton ImageButton  (disabled)", screens[11]);
            Assert.Contains("\"E-MAIL\" error \"Ongeldig e-mailadres\"", screens[10]);
            Assert.Contains("\"POSTCODE\" error \"Ongeldige postcode\"", screens[9]);
            Assert.Contains("UpdateProfileButton ImageButton  (disabled)", screens[7]);
            Assert.DoesNotContain("error", screens[6]);
            Assert.DoesNotContain("(disabled)", screens[6]);
            Assert.Contains("[dialog] Profiel bijgewerkt | Je gegevens zijn opgeslagen. | [OK]", screens[5]);
            Assert.Contains("NotificationSwitch Switch \"Meldingen\" [x]", screens[3]);
            Assert.Contains("NotificationSwitch Switch \"Meldingen\" [ ]", screens[2]);
            Assert.Contains("[intent] Intent { act=android.intent.action.VIEW dat=https://www.selnenix.example/privacy }", screens[1]);
            Assert.Contains("NameTextView TextView \"Piet\"", screens[0]);
            Assert.Contains("AddressTextView TextView \"4321 CD\"", screens[0]);
            Assert.Equal("piet@example.nl", (string)phone.Api.Users.Values.Single().Profile["email"]);

            // A new app process shows the last choice: off, and on again after a restart.
            var restarted = phone.Run("tap ProfileDetailsLinearLayout", "check NotificationSwitch", "restart", "tap ProfileDetailsLinearLayout");
            // Chunk 1 follows the first profile tap of the new session, before the switch is
            // touched.
            Assert.Contains("NotificationSwitch Switch \"Meldingen\" [ ]", restarted.Split("\n> ")[1]);
            Assert.Contains("NotificationSwitch Switch \"Meldingen\" [x]", Phone.Last(restarted));
        }

        [Fact]
        public void ToolOpensWithItsLinkAndImagesOpenInTheViewer()
        {
            using var phone = new Phone();

            var output = phone.Run(Then("tap BannerToolRecyclerView 0", "tap LinkButton", "back", "tap BannerToolRecyclerView 1",
                "start ImageActivity Image=https://images.selnenix.example/x.jpg", "up"));
            // Index k is the screen after command 6 − k. So 5 is the first tool, 4 its link
            // intent, 2 the second tool with no LinkButton, 1 the viewer and 0 the tool screen
            // that up returns to.
            var screens = output.Split("\n> ").Reverse().ToArray();

            Assert.Contains("TitleTextView TextView \"Brandveiligheidscheck\"", screens[5]);
            Assert.Contains("ToolImageView ImageView https://images.selnenix.example/tools/brandcheck.jpg", screens[5]);
            Assert.Contains("DescriptionTextView TextView \"Doe in vijf minuten de check", screens[5]);
            Assert.Contains("[intent] Intent { act=android.intent.action.VIEW dat=https://www.selnenix.example/tools/brandcheck }", screens[4]);
            Assert.Contains("TitleTextView TextView \"Vakantiechecklist\"", screens[2]);
            Assert.DoesNotContain("LinkButton", screens[2]);
            Assert.Contains("ToolbarTitle TextView \"Afbeelding\"", screens[1]);
            Assert.Contains("PhotoView PhotoView https://images.selnenix.example/x.jpg", screens[1]);
            Assert.Contains("== ToolActivity", screens[0]);
        }
    }
}
