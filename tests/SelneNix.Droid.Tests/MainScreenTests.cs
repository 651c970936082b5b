using System.IO;
using System.Linq;
using Xunit;

namespace SelneNix.Droid.Tests
{
    public class MainScreenTests
    {
        [Fact]
        public void MainScreenShowsHeaderSubjectsAndToolsAndTheMenu()
        {
            using var phone = new Phone();

            var output = phone.Run(Phone.ToMainScreen.Append("menu menu_contact").ToArray());
            // The last chunk that begins with "back" is the main screen after ToMainScreen's final
            // command, before the menu is opened.
            var main = output.Split("\n> ").Last(screen => screen.StartsWith("back"));

            Assert.Contains("NameTextView TextView \"Jan\"", main);
            Assert.Contains("AddressTextView TextView \"Geen postcode bekend\"", main);
            Assert.Contains("theme_picker_text TextView \"Brandveiligheid\"  progressBar ProgressBar 0", main);
            Assert.Contains("tool_title TextView \"Brandveiligheidscheck\"", main);
            Assert.StartsWith("== MenuActivity", Phone.Last(output));
            Assert.Contains("VersionTextView TextView \"v2.9.4\"", Phone.Last(output));

            // A second session on the same folder, given only the quit that Run adds, must not
            // open NotificationActivity again.
            var later = phone.Run();
            Assert.DoesNotContain("NotificationActivity", later);
        }

        [Fact]
        public void RemoteSettingHidesTheToolsCarousel()
        {
            using var phone = new Phone();
            File.WriteAllText(Path.Combine(phone.DataFolder, "remote-config.json"), "{\"BannerToolEnabled\": false}");

            var main = Phone.Last(phone.Run(Phone.ToMainScreen));

            Assert.Contains("theme_picker_text TextView \"Brandveiligheid\"", main);
            Assert.DoesNotContain("BannerToolRecyclerView", main);
        }

        [Fact]
        public void AcceptingNotificationsNeedsAValidPostalCodeAndSavesIt()
        {
            using var phone = new Phone();

            var output = phone.Run(Phone.Onboarding.Concat(new[]
            {
                "dialog Later", "dialog Nee, bedankt", "dialog Later", "type PostalCodeEditText 0123 AB", "type PostalCodeEditText 1234 AB", "tap AcceptButton",
                "tap ProfileDetailsLinearLayout"
            }).ToArray());
            var screens = output.Split("\n> ");

            // Onboarding fills chunks 1 to 8 and the three dialogs fill 9 to 11. So 12 follows the
            // rejected "0123 AB", 13 the accepted "1234 AB", 14 the accept tap and 15 the profile
            // screen.
            Assert.Contains("AcceptButton Button \"Accepteren\" (disabled)", screens[12]);
            Assert.DoesNotContain("(disabled)", screens[13]);
            Assert.Contains("AddressTextView TextView \"1234 AB\"", screens[14]);
            Assert.Contains("NotificationSwitch Switch \"Meldingen\" [x]", screens[15]);
        }

        [Fact]
        public void MenuSendsContactIntentsAndOpensLinks()
        {
            using var phone = new Phone();

            var menu = phone.Run(Phone.ToMainScreen.Concat(new[]
            {
                "menu menu_contact", "tap CallButtonLinearLayout", "tap EmailButtonLinearLayout", "tap WhatsappButtonLinearLayout",
                "tap PrivacyTextView", "tap ServiceTextView", "tap CloseImageButton"
            }).ToArray());

            // The lazy capture drops at most one trailing "|" or space. The ticker passes when it
            // is non-empty and begins one of the pipe-separated default questions, so a cut-off
            // question still counts.
            var ticker = System.Text.RegularExpressions.Regex.Match(menu, "TickerTextView TextView \"(.+?)[| ]?\"\n").Groups[1].Value;
            Assert.Contains(((string)App.RemoteConfigDefaults["TickerQuestions"]).Split('|'), question => ticker.Length > 0 && question.StartsWith(ticker));
            Assert.Contains("[intent] Intent { act=android.intent.action.DIAL dat=tel:", menu);
            Assert.Contains("android.intent.action.SEND typ=message/rfc822", menu);
            // The device has no WhatsApp, so that tap ends in a HUD message rather than an intent.
            Assert.Contains("[HUD] WhatsApp staat niet op je telefoon.", menu);
            Assert.Contains("act=android.intent.action.VIEW dat=https://www.selnenix.example/privacy", menu);
            Assert.Contains("act=android.intent.action.VIEW dat=https://www.selnenix.example/voorwaarden", menu);
            Assert.StartsWith("== MainActivity", Phone.Last(menu));
        }
    }
}
