/*
 * Holds the app-wide configuration: API base URLs that environment variables can override, the
 * JSON settings used for serialisation, the service registrations made at start, a reset of the
 * signed-in user's state, and fallback values for remote config. Initialize has to run before code
 * asks the locator for these services, because GetService finds nothing until they are registered.
 * ClearAppstate uses the rest client and secure preferences that Initialize registered.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using Akavache;
using Newtonsoft.Json;
using ReactiveUI;
using Splat;

namespace SelneNix
{
    /// <summary>
    /// App-wide settings and the registrations the app's own start makes.
    /// </summary>
    public static class App
    {
        /// <summary>
        /// The environment is read on each access of the property, so a changed SELNENIX_API_URL is
        /// picked up the next time it is read; without the variable the built-in default applies.
        /// </summary>
        public static string SelneNixApiUrl => Environment.GetEnvironmentVariable("SELNENIX_API_URL") ?? "https://api.homecare.example/api";

        /// <summary>
        /// Same pattern as the app's own API URL, with APPCENTER_API_URL as the override.
        /// </summary>
        public static string AppCenterApiUrl => Environment.GetEnvironmentVariable("APPCENTER_API_URL") ?? "https://api.appcenter.ms/v0.1";

        /// <summary>
        /// Each call returns a new settings object with FlexibleStringEnumConverter added, so a
        /// caller that changes its copy does not affect others.
        /// </summary>
        public static JsonSerializerSettings DefaultJsonSerializerSettings() => new JsonSerializerSettings
        {
            Converters = { new FlexibleStringEnumConverter() }
        };

        /// <summary>
        /// Registrations are lazy: the HTTP handler and preferences they use are registered after
        /// this call.
        /// </summary>
        public static void Initialize(AppPlatform appPlatform)
        {
            // RegisterLazySingleton defers each factory to the first GetService call and then
            // reuses that one instance, so no client or manager is created here.
            Locator.CurrentMutable.RegisterLazySingleton<ISecurePreferences>(() => new SecurePreferences());
            Locator.CurrentMutable.RegisterLazySingleton<ISelneNixRestClient>(() => new DradatoRestClient());
            // appPlatform is captured by the lambda and passed to the client only when it is first
            // created.
            Locator.CurrentMutable.RegisterLazySingleton<IAppCenterRestClient>(() => new AppCenterRestClient(appPlatform));
            Locator.CurrentMutable.RegisterLazySingleton<INotificationManager>(() => new NotificationManager());
            // Errors that reach ReactiveUI's default handler, such as failures no subscriber
            // observes, go to UnhandledExceptionHandler instead of being rethrown on the main
            // thread.
            RxApp.DefaultExceptionHandler = new UnhandledExceptionHandler();
        }

        /// <summary>
        /// Forgets the user: token, secure preferences, cached responses and the profile.
        /// </summary>
        public static IObservable<Unit> ClearAppstate() =>
            BlobCache.Secure.InvalidateAll()
                .Do(_ =>
                {
                    // These steps run inside Do, so they happen only after the cache has been
                    // invalidated and only once the returned observable is subscribed; if the
                    // invalidation fails, none of them runs.
                    Locator.Current.GetService<ISelneNixRestClient>().ClearAccessToken();
                    Locator.Current.GetService<ISecurePreferences>().Clear();
                    // Clearing the profile raises a change notification; NavigationManager then
                    // reports ProfileCompleted as null.
                    ProfileManager.Instance.Profile = null;
                });

        /// <summary>
        /// Used until remote config gives its own values; keyed by RemoteConfigKey name.
        /// </summary>
        public static IDictionary<string, object> RemoteConfigDefaults { get; } = new Dictionary<string, object>
        {
            [nameof(RemoteConfigKey.PersonalizeButton)] = "Maak het persoonlijk",
            [nameof(RemoteConfigKey.AverageUserSteps)] = "Gemiddeld aantal stappen van andere gebruikers",
            [nameof(RemoteConfigKey.AverageStepFinished)] = "1 stap",
            [nameof(RemoteConfigKey.AverageStepsFinished)] = "[NrSteps] stappen",
            [nameof(RemoteConfigKey.NoAverageStepFinished)] = "nog geen stappen",
            [nameof(RemoteConfigKey.FinishedStepsLabel)] = "Je hebt [AverageStepsFinished] voor [Subject] afgerond.",
            [nameof(RemoteConfigKey.OthersStepsLabel)] = "Andere gebruikers hebben gemiddeld [Steps] afgerond.",
            [nameof(RemoteConfigKey.StepFinished)] = "1 stap",
            [nameof(RemoteConfigKey.StepsFinished)] = "[NrSteps] stappen",
            [nameof(RemoteConfigKey.BannerLabel)] = "Hulp nodig bij dit thema? We denken graag met je mee.",
            [nameof(RemoteConfigKey.DetailFootnoteLabel)] = "Heb je een vraag over deze stap? Neem gerust contact met ons op.",
            [nameof(RemoteConfigKey.DialogPreventionSubjectStepActionMessage)] = "Weet je zeker dat je voor '[Action]' kiest?",
            [nameof(RemoteConfigKey.DialogPreventionSubjectSkipActionTitle)] = "Stap overslaan",
            [nameof(RemoteConfigKey.DialogPreventionSubjectSkipActionMessage)] = "Weet je zeker dat je deze stap wilt overslaan?",
            [nameof(RemoteConfigKey.DialogPreventionSubjectFinishTitle)] = "Stap afronden",
            [nameof(RemoteConfigKey.DialogPreventionSubjectFinishMessage)] = "Goed bezig! Heb je deze stap uitgevoerd?",
            [nameof(RemoteConfigKey.DialogPreventionSubjectFinishAlreadyDoneTitle)] = "Al gedaan",
            [nameof(RemoteConfigKey.DialogPreventionSubjectFinishAlreadyDoneMessage)] = "Had je dit al geregeld? Dan zetten we deze stap op afgerond.",
            [nameof(RemoteConfigKey.DialogPreventionSubjectResetActionTitle)] = "Stap opnieuw doen",
            [nameof(RemoteConfigKey.DialogPreventionSubjectResetActionMessage)] = "Wil je deze stap weer openzetten?",
            [nameof(RemoteConfigKey.DialogScheduleReminderTitle)] = "Herinnering ingesteld",
            [nameof(RemoteConfigKey.DialogScheduleReminderMessage)] = "We herinneren je over een week aan deze stap.",
            [nameof(RemoteConfigKey.DialogYes)] = "Ja",
            [nameof(RemoteConfigKey.DialogNo)] = "Nee",
            [nameof(RemoteConfigKey.DialogOk)] = "OK",
            [nameof(RemoteConfigKey.DialogReminderTitle)] = "Herinnering",
            [nameof(RemoteConfigKey.DialogReminderMessage)] = "Wanneer wil je aan deze stap herinnerd worden?",
            [nameof(RemoteConfigKey.PersonalProfileTitle)] = "Mijn gegevens",
            [nameof(RemoteConfigKey.PersonalProfileEdit)] = "Pas je gegevens aan",
            [nameof(RemoteConfigKey.PersonalProfileNoWhatsapp)] = "WhatsApp staat niet op je telefoon. Bel of mail ons gerust.",
            [nameof(RemoteConfigKey.TickerQuestions)] = "Hoe vaak moet ik mijn rookmelder testen?|Wat doe ik als de stop eruit slaat?|Hoe voorkom ik lekkage in huis?|Hoe maak ik mijn huis inbraakveilig?",
            [nameof(RemoteConfigKey.MenuDescriptionLabel)] = "Heb je een vraag? We helpen je graag verder.",
            [nameof(RemoteConfigKey.WhatsappButton)] = "WhatsApp",
            [nameof(RemoteConfigKey.WhatsAppNumber)] = "612345678",
            [nameof(RemoteConfigKey.SupportEmail)] = "support@selnenix.example",
            [nameof(RemoteConfigKey.SupportPhoneNumber)] = "0201234567",
            [nameof(RemoteConfigKey.WhatsappDescription)] = "Stuur ons een berichtje, we reageren snel.",
            [nameof(RemoteConfigKey.CallButton)] = "Bellen",
            [nameof(RemoteConfigKey.CallDescription)] = "Bel ons op werkdagen van 9.00 tot 17.00 uur.",
            [nameof(RemoteConfigKey.EmailButton)] = "E-mail",
            [nameof(RemoteConfigKey.EmailDescription)] = "Mail ons, je krijgt binnen twee werkdagen antwoord.",
            [nameof(RemoteConfigKey.PrivacyUrl)] = "https://www.selnenix.example/privacy",
            [nameof(RemoteConfigKey.ServiceUrl)] = "https://www.selnenix.example/voorwaarden",
            [nameof(RemoteConfigKey.PrivacyLabel)] = "Privacyreglement",
            [nameof(RemoteConfigKey.CopyrightLabel)] = "© SelneNix",
            [nameof(RemoteConfigKey.ServiceLabel)] = "Service en\\nvoorwaarden",
            [nameof(RemoteConfigKey.BannerToolText)] = "Handige hulpmiddelen voor een veilig huis",
            [nameof(RemoteConfigKey.BannerToolEnabled)] = true,
            [nameof(RemoteConfigKey.BannerToolUrl)] = "https://www.selnenix.example/hulpmiddelen",
            [nameof(RemoteConfigKey.ToolTitle)] = "Hulpmiddel",
            [nameof(RemoteConfigKey.UpdateProfileDialogTitle)] = "Profiel bijgewerkt",
            [nameof(RemoteConfigKey.UpdateProfileDialogText)] = "Je gegevens zijn opgeslagen.",
            [nameof(RemoteConfigKey.BannerImageUrl)] = "https://www.selnenix.example/images/banner.png",
        };
    }
}
