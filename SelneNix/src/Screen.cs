/*
 * Identifies the app's screens; Main, declared first, is the zero default value.
 */
namespace SelneNix
{
    public enum Screen
    {
        Main,
        Splash,
        OnBoarding,
        AcceptNotification,
        Conversation,
        Menu,
        SavedSolutions,
        SolutionDetail,
        PreventionAdvice,
        Profile,
        PersonalData,
        PreventionSubjectOverview,
        Youtube,
        Tool,
        PreventionSubjectStep
    }
}
