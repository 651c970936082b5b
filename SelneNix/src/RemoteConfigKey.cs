/*
 * Keys for remote configuration values, grouped by screen, which IRemoteConfigService reads as
 * int, string or bool settings. Integer values follow declaration order, so inserting a member
 * shifts every later value.
 */
namespace SelneNix
{
    public enum RemoteConfigKey
    {
        //HomeScreen 
        PersonalizeButton,
        AverageUserSteps,
        AverageStepFinished,
        AverageStepsFinished,
        NoAverageStepFinished,
        FinishedStepsLabel,
        OthersStepsLabel,
        /// <summary>
        /// This StepFinished is a configuration key and is a separate type from
        /// FirebaseEventName.StepFinished despite the shared name.
        /// </summary>
        StepFinished,
        StepsFinished,
        BannerLabel,
        DetailFootnoteLabel,

        //Prevention Subject
        DialogPreventionSubjectStepActionMessage,
        DialogPreventionSubjectSkipActionTitle,
        DialogPreventionSubjectSkipActionMessage,
        DialogPreventionSubjectFinishTitle,
        DialogPreventionSubjectFinishMessage,
        DialogPreventionSubjectFinishAlreadyDoneTitle,
        DialogPreventionSubjectFinishAlreadyDoneMessage,
        DialogPreventionSubjectResetActionTitle,
        DialogPreventionSubjectResetActionMessage,
        DialogScheduleReminderTitle,
        DialogScheduleReminderMessage,
        /// <summary>
        /// DialogYes, DialogNo and DialogOk carry no subject-specific prefix, unlike the dialog
        /// keys above them.
        /// </summary>
        DialogYes,
        DialogNo,
        DialogOk,
        DialogReminderTitle,
        DialogReminderMessage,

        //User profile
        PersonalProfileTitle,
        PersonalProfileEdit,
        PersonalProfileNoWhatsapp,

        //Conversation screen
        TickerQuestions,

        //Menu
        MenuDescriptionLabel,
        WhatsappButton,
        WhatsAppNumber,
        SupportEmail,
        SupportPhoneNumber,
        WhatsappDescription,
        CallButton,
        CallDescription,
        EmailButton,
        EmailDescription,
        PrivacyUrl,
        ServiceUrl,
        PrivacyLabel,
        CopyrightLabel,
        ServiceLabel,

        // Tools
        BannerToolText,
        /// <summary>
        /// Four keys serve the tools banner and title, which group the tool settings together.
        /// </summary>
        BannerToolEnabled,
        BannerToolUrl,
        ToolTitle,

        // User update
        UpdateProfileDialogTitle,
        UpdateProfileDialogText,

        // Profile
        BannerImageUrl,
    }
}
