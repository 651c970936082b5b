/*
 * Tests the prevention subject screens on the simulated phone: the subject overview, opening a
 * step, confirming or refusing a step action, and setting a reminder. Every test first runs
 * `Phone.ToMainScreen` through `Then`, and then taps through the subject list. Assertions read the
 * printed screens from the end, so the indexes do not depend on how many commands reaching the
 * main screen takes. Besides the screens, the tests check what the API side recorded: flows
 * started, step statuses and reminder times.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace SelneNix.Droid.Tests
{
    public class SubjectTests
    {
        /// <summary>
        /// Prepends the commands that reach the main screen to the test's own commands.
        /// </summary>
        static string[] Then(params string[] commands) => Phone.ToMainScreen.Concat(commands).ToArray();

        [Fact]
        public void OverviewShowsProgressAndStepsAndPersonalizeStartsTheFlow()
        {
            using var phone = new Phone();
            // Progress as the app last saw it, without the steps field the model allows to be missing; the fresh one follows.
            Directory.CreateDirectory(Path.Combine(phone.DataFolder, "blobcache-secure"));
            File.WriteAllText(Path.Combine(phone.DataFolder, "blobcache-secure", "PreventionSubjectProgress_1.json"), "{\"id\":1,\"progress\":0,\"averageStepsFinished\":2}");

            var output = phone.Run(Then("tap PreventionSubjectRecyclerView 0", "tap PersonalizeButton", "tap OpenPreventionSubjectStepRecyclerView 1",
                "tap DescriptionWebView Zo test je een rookmelder"));
            // Reversed and without the last chunk: screens[0] is the step screen opened by the
            // third command, [1] follows the Personalize tap and [2] the subject overview from the
            // first tap.
            var screens = output.Split("\n> ").Reverse().Skip(1).ToArray();

            Assert.Contains("ToolbarTitle TextView \"Brandveiligheid\"", screens[2]);
            Assert.Contains("FinishedStepsTextView TextView \"Je hebt nog geen stappen voor brandveiligheid afgerond.\"", screens[2]);
            Assert.Contains("OthersStepsTextView TextView \"Andere gebruikers hebben gemiddeld 2 stappen afgerond.\"", screens[2]);
            Assert.Contains("[3] preventionSubject_step_image ImageView https://images.selnenix.example/steps/104-overzicht.jpg  preventionSubject_step_text TextView \"Vluchtplan maken\"", screens[2]);
            // Tapping Personalize starts a flow for subject 1 on the API side.
            Assert.Contains("subject 1", phone.Api.Flows);
            Assert.Contains("TitleTextView TextView \"Rookmelders testen\"", screens[0]);
            Assert.Contains("DescriptionWebView WebView Druk één keer per maand", screens[0]);
            Assert.Contains("[0] step_action_text TextView \"Gedaan\"\n", screens[0]);
            // Only the first action is enabled on this step, and the second is shown disabled.
            Assert.Contains("[1] step_action_text TextView \"Had ik al gedaan\" (disabled)", screens[0]);
            // Tapping the link text inside the web view is expected to open its URL in a view
            // intent.
            Assert.Contains("[intent] Intent { act=android.intent.action.VIEW dat=https://www.selnenix.example/rookmelders-testen }", Phone.Last(output));
        }

        [Fact]
        public void ConfirmedActionIsPostedAndRaisesProgressRefusedOneIsNot()
        {
            using var phone = new Phone();

            var output = phone.Run(Then("tap PreventionSubjectRecyclerView 0", "tap OpenPreventionSubjectStepRecyclerView 1",
                "tap PreventionSubjectStepActionRecyclerView 0", "dialog Nee", "tap PreventionSubjectStepActionRecyclerView 0", "dialog Ja", "back"));
            // Reversed, screens[0] is after "back", [1] after "dialog Ja", [2] the second action
            // tap, [3] after "dialog Nee" and [4] the first action tap.
            var screens = output.Split("\n> ").Reverse().ToArray();

            Assert.Contains("[dialog] Stap afronden | Goed bezig! Heb je deze stap uitgevoerd? | [Ja] [Nee]", screens[4]);
            // Answering "Nee" leaves the user on the step screen and posts nothing.
            Assert.Contains("ToolbarTitle TextView \"Rookmelders testen\"", screens[3]);
            // After "Ja", the app returns to the subject screen, where the progress bar and
            // finished-steps text reflect the one finished step.
            Assert.Contains("ProgressBar ProgressBar 25", screens[1]);
            Assert.Contains("FinishedStepsTextView TextView \"Je hebt 1 stap voor brandveiligheid afgerond.\"", screens[1]);
            Assert.Contains("preventionSubject_step_icon ImageView @drawable/circlecheckmarksprime  preventionSubject_step_text TextView \"Rookmelders testen\"", screens[1]);
            Assert.Contains("theme_picker_text TextView \"Brandveiligheid\"  progressBar ProgressBar 25", screens[0]);
            // The server has recorded step 102 as finished for the single registered user.
            Assert.Equal("finished", phone.Api.Users.Values.Single().StepStatus[102]);

            // The step as the app last saw it, still offering a reset the server no longer allows.
            var refused = phone.Run("start PreventionSubjectActivity PreventionSubject={\"id\":1,\"name\":\"Brandveiligheid\"} " +
                "PreventionSubjectStep={\"id\":103,\"title\":\"Blusdeken\",\"allowedActions\":[{\"id\":\"reset\",\"type\":\"button\",\"title\":\"Opnieuw\"}]}",
                "tap PreventionSubjectStepActionRecyclerView 0", "dialog Ja");
            // The server refuses the reset, so an error dialog appears instead of a state change.
            Assert.Contains("[dialog] Fout opgetreden | Er ging iets fout bij het doorgeven van je actie, probeer het later nogmaals. | [OK]", Phone.Last(refused));
            // The refused action left no status for step 103 on the server.
            Assert.False(phone.Api.Users.Values.Single().StepStatus.ContainsKey(103));
        }

        [Fact]
        public void ReminderIsPostedForAWeekAhead()
        {
            using var phone = new Phone();

            var output = phone.Run(Then("tap PreventionSubjectRecyclerView 0", "tap OpenPreventionSubjectStepRecyclerView 0",
                "tap PreventionSubjectStepActionRecyclerView 2", "dialog OK"));

            Assert.Contains("[dialog] Herinnering ingesteld | We herinneren je over een week aan deze stap. | [OK]", output);
            Assert.Contains("preventionSubject_step_icon ImageView @drawable/inprogress  preventionSubject_step_text TextView \"Rookmelders ophangen\"", Phone.Last(output));
            // The server keeps the reminder time per step id, and 101 is the step opened here.
            var remindAt = phone.Api.Users.Values.Single().RemindAt[101];
            // The reminder is computed during the run, before this check, so it may lie up to five
            // minutes before "now plus seven days" but at most one minute after it.
            Assert.InRange((remindAt.ToUniversalTime() - DateTime.UtcNow.AddDays(7)).TotalMinutes, -5, 1);
        }
    }
}
