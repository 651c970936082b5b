/*
 * Supplies the menu's texts, support contact details and a rotating question ticker, all read from
 * remote configuration. The constructor copies each setting once into bindable properties, so an
 * existing instance does not pick up later config changes. On activation, a timer picks the next
 * ticker question every five seconds and types it out one character at a time with a blinking
 * caret, publishing each frame through Question on the main thread. The two click methods open the
 * configured privacy and service URLs through IUriService.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using Splat;

namespace SelneNix
{
    public class MenuViewModel : ReactiveObject, IActivatableViewModel
    {
        private readonly IUriService uriService;
        private readonly IRemoteConfigService remoteConfig;
        /// <summary>
        /// Questions come from one setting split on '|'. string.Split always returns at least one
        /// element, so the modulo in the ticker never divides by zero; an empty setting gives a
        /// single empty question.
        /// </summary>
        private string[] tickerQuestions;

        public readonly string AppVersion;

        public ViewModelActivator Activator { get; } = new ViewModelActivator();

        /// <summary>
        /// Created only inside WhenActivated; ToProperty starts it at string.Empty.
        /// </summary>
        private ObservableAsPropertyHelper<string> _question;

        public string Question => _question.Value;


        private string _menuDescriptionLabel;

        public string MenuDescriptionLabel
        {
            get { return _menuDescriptionLabel; }
            set { this.RaiseAndSetIfChanged(ref _menuDescriptionLabel, value); }
        }

        private string _whatsappButtonText;

        public string WhatsappButtonText
        {
            get { return _whatsappButtonText; }
            set { this.RaiseAndSetIfChanged(ref _whatsappButtonText, value); }
        }

        private string _whatsappDescriptionLabel;

        public string WhatsappDescriptionLabel
        {
            get { return _whatsappDescriptionLabel; }
            set { this.RaiseAndSetIfChanged(ref _whatsappDescriptionLabel, value); }
        }

        private string _callButtonText;

        public string CallButtonText
        {
            get { return _callButtonText; }
            set { this.RaiseAndSetIfChanged(ref _callButtonText, value); }
        }

        private string _callDescriptionLabel;

        public string CallDescriptionLabel
        {
            get { return _callDescriptionLabel; }
            set { this.RaiseAndSetIfChanged(ref _callDescriptionLabel, value); }
        }

        private string _emailButtonText;

        public string EmailButtonText
        {
            get { return _emailButtonText; }
            set { this.RaiseAndSetIfChanged(ref _emailButtonText, value); }
        }

        private string _emailDescriptionLabel;

        public string EmailDescriptionLabel
        {
            get { return _emailDescriptionLabel; }
            set { this.RaiseAndSetIfChanged(ref _emailDescriptionLabel, value); }
        }

        private string _privacyLabel;

        public string PrivacyLabel
        {
            get { return _privacyLabel; }
            set { this.RaiseAndSetIfChanged(ref _privacyLabel, value); }
        }

        private string _serviceLabel;

        public string ServiceLabel
        {
            get { return _serviceLabel; }
            set { this.RaiseAndSetIfChanged(ref _serviceLabel, value); }
        }

        private string _copyrightLabel;

        public string CopyrightLabel
        {
            get { return _copyrightLabel; }
            set { this.RaiseAndSetIfChanged(ref _copyrightLabel, value); }
        }

        private string _supportPhoneNumber;

        public string SupportPhoneNumber
        {
            get { return _supportPhoneNumber; }
            set { this.RaiseAndSetIfChanged(ref _supportPhoneNumber, value); }
        }

        private string _whatsAppNumber;

        public string WhatsAppNumber
        {
            get { return _whatsAppNumber; }
            set { this.RaiseAndSetIfChanged(ref _whatsAppNumber, value); }
        }

        private string _supportEmail;

        public string SupportEmail
        {
            get { return _supportEmail; }
            set { this.RaiseAndSetIfChanged(ref _supportEmail, value); }
        }

        private string _personalProfileNoWhatsapp;

        public string PersonalProfileNoWhatsapp
        {
            get { return _personalProfileNoWhatsapp; }
            set { this.RaiseAndSetIfChanged(ref _personalProfileNoWhatsapp, value); }
        }

        public MenuViewModel()
        {

            uriService = Splat.Locator.Current.GetService<IUriService>();
            remoteConfig = Splat.Locator.Current.GetService<IRemoteConfigService>();

            // Fixed in code rather than read from the installed package.
            AppVersion = "v2.9.4";
            // Literal backslash-n pairs in the setting become real line breaks, and '|' then
            // separates questions. For example, the setting text Hi\nthere|Why? (with a literal
            // backslash) gives two questions: "Hi", a line break and "there", then "Why?".
            tickerQuestions = remoteConfig.GetStringSetting(RemoteConfigKey.TickerQuestions).Replace("\\n", "\n").Split('|');
            int questionCount = tickerQuestions.Length;
            // Random start index in [0, questionCount). The ticker pre-increments before use, so
            // with 3 questions and a start of 2 the first question shown is index 0.
            int questionIndex = new Random().Next(questionCount);

            MenuDescriptionLabel = remoteConfig.GetStringSetting(RemoteConfigKey.MenuDescriptionLabel);
            WhatsappButtonText = remoteConfig.GetStringSetting(RemoteConfigKey.WhatsappButton);
            WhatsappDescriptionLabel = remoteConfig.GetStringSetting(RemoteConfigKey.WhatsappDescription);
            CallButtonText = remoteConfig.GetStringSetting(RemoteConfigKey.CallButton);
            CallDescriptionLabel = remoteConfig.GetStringSetting(RemoteConfigKey.CallDescription);
            EmailButtonText = remoteConfig.GetStringSetting(RemoteConfigKey.EmailButton);
            EmailDescriptionLabel = remoteConfig.GetStringSetting(RemoteConfigKey.EmailDescription);
            PrivacyLabel = remoteConfig.GetStringSetting(RemoteConfigKey.PrivacyLabel);
            // Apart from the ticker, only this label gets the backslash-n to newline conversion.
            ServiceLabel = remoteConfig.GetStringSetting(RemoteConfigKey.ServiceLabel).Replace("\\n", "\n");
            CopyrightLabel = remoteConfig.GetStringSetting(RemoteConfigKey.CopyrightLabel);
            SupportPhoneNumber = remoteConfig.GetStringSetting(RemoteConfigKey.SupportPhoneNumber);
            WhatsAppNumber = remoteConfig.GetStringSetting(RemoteConfigKey.WhatsAppNumber);
            SupportEmail = remoteConfig.GetStringSetting(RemoteConfigKey.SupportEmail);
            PersonalProfileNoWhatsapp = remoteConfig.GetStringSetting(RemoteConfigKey.PersonalProfileNoWhatsapp);

            // Runs per activation and is disposed with d, which stops all timers. An outer timer
            // fires at once and then every 5 seconds, advancing questionIndex and picking the next
            // question. Switch drops the previous question's animation, including its caret, when
            // the new one starts.
            this.WhenActivated(d =>
            {
                // For each question, one timer counts 0..Length-1 every 50 ms and the other ticks
                // every 500 ms; odd caret ticks add "|" and even ones a space. Substring(0, 1 +
                // length) shows one to Length characters, so "Why?" runs "W", "Wh", "Why", "Why?".
                // CombineLatest emits on either timer, so once typing ends the full text keeps
                // blinking its caret until the next question.
                _question = Observable
                .Timer(TimeSpan.Zero, TimeSpan.FromSeconds(5))
                .Select(_ => tickerQuestions[++questionIndex % questionCount])
                .Select(question => // type sig: string
                    Observable
                    .CombineLatest(
                        Observable.Timer(TimeSpan.Zero, TimeSpan.FromMilliseconds(50))
                        .Take(question.Length),
                        Observable.Timer(TimeSpan.Zero, TimeSpan.FromMilliseconds(500)),
                        (length, caret) => (length: (int)length, caret: caret % 2 == 1)
                    )
                    .Select(timers => $"{question.Substring(0, 1 + timers.length)}{(timers.caret ? "|" : " ")}"))
                    .Switch()
                .ToProperty(this, vm => vm.Question, string.Empty, false, RxApp.MainThreadScheduler)
                .DisposeWith(d);
            });
        }

        /// <summary>
        /// The URL is read at click time, not cached like the labels. new Uri throws
        /// UriFormatException if the setting is not a valid absolute URI.
        /// </summary>
        public void PrivacyButtonClick()
        {
            uriService.OpenUrl(new Uri(remoteConfig.GetStringSetting(RemoteConfigKey.PrivacyUrl)), "privacy_statement");
        }

        /// <summary>
        /// Same as PrivacyButtonClick, but for the ServiceUrl setting.
        /// </summary>
        public void ServiceButtonClick()
        {
            uriService.OpenUrl(new Uri(remoteConfig.GetStringSetting(RemoteConfigKey.ServiceUrl)), "service");
        }
    }
}
