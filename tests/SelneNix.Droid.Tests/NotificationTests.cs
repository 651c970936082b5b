/*
 * Checks that the seeded notification dialogs and pushed MainActivity starts open the subject,
 * step or tool they name. The second Run reuses the first session's data folder and API state.
 */
using System.Linq;
using Xunit;

namespace SelneNix.Droid.Tests
{
    public class NotificationTests
    {
        [Fact]
        public void NotificationsAndPushMessagesOpenWhatTheyPointTo()
        {
            using var phone = new Phone();

            var output = phone.Run(Phone.Onboarding.Concat(new[] { "dialog Nu testen", "dialog Check starten", "dialog Bekijken" }).ToArray());
            var screens = output.Split("\n> ");

            // Chunks 1 to 8 are onboarding, so 8 holds the first seeded dialog and 9 to 11 show
            // what each accepted dialog opened.
            Assert.Contains("[dialog]  | Heb je je rookmelders deze maand al getest? | [Nu testen] [Later]", screens[8]);
            Assert.Contains("TitleTextView TextView \"Rookmelders testen\"", screens[9]);
            Assert.Contains("TitleTextView TextView \"Brandveiligheidscheck\"", screens[10]);
            Assert.Contains("== PreventionSubjectActivity", screens[11]);
            Assert.Contains("ToolbarTitle TextView \"Valpreventie\"", screens[11]);

            var pushed = phone.Run("start MainActivity identifier=prevention_tool data={\"prevention_tool_id\":2}",
                "start MainActivity identifier=prevention_subject_step_reminder data={\"prevention_subject_id\":2,\"prevention_subject_step_id\":202}",
                "start MainActivity identifier=prevention_tool data={\"prevention_tool_id\":99}");
            screens = pushed.Split("\n> ");

            Assert.Contains("== ToolActivity", screens[1]);
            Assert.Contains("TitleTextView TextView \"Vakantiechecklist\"", screens[1]);
            Assert.Contains("TitleTextView TextView \"Buitenverlichting met sensor\"", screens[2]);
            // A tool that is no longer in the list opens nothing.
            Assert.DoesNotContain("ToolActivity", screens[3]);
            // No dialog may appear anywhere in the pushed session, not even for the unknown tool
            // 99.
            Assert.DoesNotContain("[dialog]", pushed);
        }
    }
}
