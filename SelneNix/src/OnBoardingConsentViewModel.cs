/*
 * Backs the onboarding consent screen: it records the screen view and builds an HTML description
 * whose link points at the configured privacy URL. ButtonEnabled is a plain bindable flag that
 * nothing here sets.
 */
using ReactiveUI;
using Splat;

namespace SelneNix
{
    public class OnBoardingConsentViewModel : ReactiveObject, IActivatableViewModel
    {
        private readonly IRemoteConfigService remoteConfig;

        public ViewModelActivator Activator { get; } = new ViewModelActivator();

        public OnBoardingConsentViewModel()
        {
            remoteConfig = Splat.Locator.Current.GetService<IRemoteConfigService>();

            FirebaseHelper.TrackScreen("OnBoardingConsent");

            // The :url placeholder inside the href is replaced with the PrivacyUrl setting, which
            // is inserted as is, without HTML escaping.
            DescriptionText = "<span style='color:white;'>We verwerken je persoonsgegevens zoals staat beschreven in het <u><a href=':url' style='color:white;'>privacyreglement</a></u>. Lees deze even door.</span>"
                .Replace(":url", remoteConfig.GetStringSetting(RemoteConfigKey.PrivacyUrl));
        }

        private bool _buttonEnabled;

        public bool ButtonEnabled
        {
            get { return _buttonEnabled; }
            set { this.RaiseAndSetIfChanged(ref _buttonEnabled, value); }
        }

        private string _descriptionText;

        public string DescriptionText
        {
            get { return _descriptionText; }
            set { this.RaiseAndSetIfChanged(ref _descriptionText, value); }
        }
    }
}
