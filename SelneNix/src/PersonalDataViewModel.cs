/*
 * The view model shows the current user's profile as an editable list of keyed fields, checks the
 * first name, e-mail and postal code, and sends changes through the REST client. The constructor
 * reads display strings from remote config and builds the list once from
 * ProfileManager.Instance.Profile. It also wires the UpdateProfile command, whose returned profile
 * is written back into ProfileManager. Validation, field error display, progress dialogs and push
 * notification toggling are subscribed only while the view is activated, and are disposed when it
 * deactivates. Positions 0, 1 and 2 of the list hold first name, e-mail and postal code, and the
 * code reads and writes them by index.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using Pririrex.Dialogs;
using ReactiveUI;
using ReactiveUI.Legacy;
using Splat;

namespace SelneNix
{

    public class PersonalDataViewModel : ReactiveObject, IActivatableViewModel
    {
        public ViewModelActivator Activator { get; } = new ViewModelActivator();

        private readonly IRemoteConfigService remoteConfig;
        private readonly ISelneNixRestClient restClient;
        private readonly IUriService uriService;

        /// <summary>
        /// The list is taken from the first value only (Take(1)), and WhenAnyValue emits the
        /// current profile at once. Later profile changes, including the one written back by
        /// UpdateProfile, do not rebuild it.
        /// </summary>
        private readonly ObservableAsPropertyHelper<ReactiveList<ReactiveProfileFieldViewModel>> _dataList;
        public ReactiveList<ReactiveProfileFieldViewModel> DataList => _dataList.Value;


        private string _personalProfileTitle;
        public string PersonalProfileTitle
        {
            get => _personalProfileTitle;
            set => this.RaiseAndSetIfChanged(ref _personalProfileTitle, value);
        }


        private string _personalProfileEdit;
        public string PersonalProfileEdit
        {
            get => _personalProfileEdit;
            set => this.RaiseAndSetIfChanged(ref _personalProfileEdit, value);
        }

        private string _whatsAppNumber;
        public string WhatsAppNumber
        {
            get => _whatsAppNumber;
            set => this.RaiseAndSetIfChanged(ref _whatsAppNumber, value);
        }

        private string _personalProfileNoWhatsapp;
        public string PersonalProfileNoWhatsapp
        {
            get => _personalProfileNoWhatsapp;
            set => this.RaiseAndSetIfChanged(ref _personalProfileNoWhatsapp, value);
        }

        /// <summary>
        /// Arguments are taken in the order first name (0), postal code (2), e-mail (1).
        /// CreateDataList always adds these three first, so the indexes exist.
        /// </summary>
        public PostUserProfileUpdate PostUserProfileUpdate => new PostUserProfileUpdate(DataList[0].Value, DataList[2].Value, DataList[1].Value);

        private string _updateProfileDialogTitle;
        public string UpdateProfileDialogTitle
        {
            get => _updateProfileDialogTitle;
            set => this.RaiseAndSetIfChanged(ref _updateProfileDialogTitle, value);
        }

        private string _updateProfileDialogText;
        public string UpdateProfileDialogText
        {
            get => _updateProfileDialogText;
            set => this.RaiseAndSetIfChanged(ref _updateProfileDialogText, value);
        }


        private bool _notificationsEnabled;
        public bool NotificationsEnabled
        {
            get => _notificationsEnabled;
            set
            {
                this.RaiseAndSetIfChanged(ref _notificationsEnabled, value);
            }
        }


        /// <summary>
        /// Starts false and becomes true only when all three error strings are null or empty.
        /// </summary>
        private readonly ObservableAsPropertyHelper<bool> _canUpdate;
        public bool CanUpdate => _canUpdate.Value;

        /// <summary>
        /// Not readonly because each activation creates new helpers. Before the first activation
        /// the getters below return null through ?., which counts as no error.
        /// </summary>
        private ObservableAsPropertyHelper<string> _emailError;
        private ObservableAsPropertyHelper<string> _nameError;
        private ObservableAsPropertyHelper<string> _postalCodeError;
        public string EmailError => _emailError?.Value;
        public string NameError => _nameError?.Value;
        public string PostalCodeError => _postalCodeError?.Value;
        
        /// <summary>
        /// Each execution builds its request from the current DataList values, not from earlier
        /// state.
        /// </summary>
        public readonly ReactiveCommand<
            PostUserProfileUpdate,    // TInput
            UserProfile> UpdateProfile;
        private readonly IPushNotificationService pushNotificationService;

        /// <summary>
        /// All services come from the Splat locator, so they must be registered before this view
        /// model is created. Remote config strings are read once here and are not refreshed.
        /// </summary>
        public PersonalDataViewModel()
        {
            remoteConfig = Locator.Current.GetService<IRemoteConfigService>();
            restClient = Locator.Current.GetService<ISelneNixRestClient>();
            uriService = Locator.Current.GetService<IUriService>();

            // Remote configuration
            PersonalProfileTitle = remoteConfig.GetStringSetting(RemoteConfigKey.PersonalProfileTitle);
            PersonalProfileEdit = remoteConfig.GetStringSetting(RemoteConfigKey.PersonalProfileEdit);
            WhatsAppNumber = remoteConfig.GetStringSetting(RemoteConfigKey.WhatsAppNumber);
            PersonalProfileNoWhatsapp = remoteConfig.GetStringSetting(RemoteConfigKey.PersonalProfileNoWhatsapp);
            UpdateProfileDialogTitle = remoteConfig.GetStringSetting(RemoteConfigKey.UpdateProfileDialogTitle);
            UpdateProfileDialogText = remoteConfig.GetStringSetting(RemoteConfigKey.UpdateProfileDialogText);

            // Example: EmailError "Ongeldig e-mailadres" with the other two null gives false,
            // which disables UpdateProfile.
            _canUpdate = this.WhenAnyValue(
                vm => vm.EmailError,
                vm => vm.NameError,
                vm => vm.PostalCodeError,
                (emailError, nameError, postalCodeError) => string.IsNullOrEmpty(emailError) && string.IsNullOrEmpty(nameError) && string.IsNullOrEmpty(postalCodeError))
                    .ToProperty(this, vm => vm.CanUpdate, initialValue: false);

            // Execution is allowed only while CanUpdate is true.
            UpdateProfile = ReactiveCommand.CreateFromObservable(
                (PostUserProfileUpdate postUserProfile) =>
                {
                    return restClient.UpdateProfile(new PostUserProfileUpdate(DataList[0].Value, DataList[2].Value, DataList[1].Value));
                },
                this.WhenAnyValue(vm => vm.CanUpdate));

            // Every UserProfile the command returns becomes ProfileManager.Instance.Profile.
            UpdateProfile.BindTo(ProfileManager.Instance, pm => pm.Profile);

            _dataList = ProfileManager.Instance.WhenAnyValue(pm => pm.Profile)
                .Select(CreateDataList)
                .Take(1)
                .ToProperty(this, vm => vm.DataList);

            // IsExecuting emits false on subscription, and Skip(1) drops it so the alert appears
            // only when an execution ends. This subscription is made here rather than on
            // activation, so it lasts for the view model's lifetime.
            this.WhenAnyObservable(vm => vm.UpdateProfile.IsExecuting).Skip(1).Where(isExecuting => !isExecuting).Subscribe(_ =>
                        Dialogs.Instance.ShowAlert(UpdateProfileDialogTitle, UpdateProfileDialogText, "OK"));

            pushNotificationService = Splat.Locator.Current.GetService<IPushNotificationService>();

            this.WhenActivated(d =>
            {
                // Each Status change recomputes NotificationsEnabled from HasPushToken, not from
                // the Status value itself.
                pushNotificationService.WhenAnyValue(service => service.Status)
                    .Subscribe(_ => NotificationsEnabled = pushNotificationService.HasPushToken())
                    .DisposeWith(d);

                UpdateProfile.ThrownExceptions
                    .Subscribe(HandleUpdateProfileExceptions)
                    .DisposeWith(d);

                // Skip(1) drops the initial false so activating the view does not call Dismiss.
                UpdateProfile.IsExecuting.Skip(1).Subscribe(UpdateProfileIsExecuting).DisposeWith(d);
                
                // An error is computed only when the VOORNAAM field raises ItemChanged, so a
                // loaded value that was never edited produces no error. The helper made on the
                // previous activation is disposed with d.
                _nameError = DataList
                    .ItemChanged.Where(x => x.Sender.Key == "VOORNAAM")
                    .Select(x =>ValidateName(x.Sender.Value))
                    .ToProperty(this, x => x.NameError, string.Empty)
                    .DisposeWith(d);

                _postalCodeError = DataList
                    .ItemChanged.Where(x => x.Sender.Key == "POSTCODE")
                    .Select(x => ValidatePostalCode(x.Sender.Value))
                    .ToProperty(this, x => x.PostalCodeError, string.Empty)
                    .DisposeWith(d);

                _emailError = DataList
                    .ItemChanged.Where(x => x.Sender.Key == "E-MAIL")
                    .Select(x => ValidateEmail(x.Sender.Value))
                    .ToProperty(this, x => x.EmailError, string.Empty)
                    .DisposeWith(d);

                // Copies each error into the matching field so its view can show it. Indexes 0, 1
                // and 2 match the order fixed in CreateDataList.
                this.WhenAnyValue(vm => vm.NameError)
                    .Subscribe(error => { DataList[0].Error = error; })
                    .DisposeWith(d);

                this.WhenAnyValue(vm => vm.EmailError)
                    .Subscribe(error => { DataList[1].Error = error; })
                    .DisposeWith(d);

                this.WhenAnyValue(vm => vm.PostalCodeError)
                    .Subscribe(error => { DataList[2].Error = error; })
                    .DisposeWith(d);

                // Skip(1) drops the value emitted on subscription, so activation alone neither
                // registers nor unregisters. Changes set by the Status subscription also pass
                // here, but RaiseAndSetIfChanged notifies only when the value really differs.
                this.WhenAnyValue(vm => vm.NotificationsEnabled)
                    .Skip(1)
                    .Subscribe(HandleRegisterForNotifications)
                    .DisposeWith(d);
            });

        }

        /// <summary>
        /// When enabling, registration comes first, then the current profile's Id is attached as
        /// the user id.
        /// </summary>
        private void HandleRegisterForNotifications(bool shouldEnable)
        {
            if (shouldEnable)
            {
                pushNotificationService.RegisterForPushNotifications();
                pushNotificationService.SetUserId(ProfileManager.Instance.Profile.Id);
            }
            else
            {
                pushNotificationService.UnRegisterForPushNotifications();
            }
        }

        /// <summary>
        /// Every exception is logged and shown with the same required-fields message, whatever its
        /// type.
        /// </summary>
        private void HandleUpdateProfileExceptions(Exception exception)
        {
            this.Log().WarnException("UpdateProfile", exception);
            Dialogs.Instance.ShowError("Vul alle verplichte velden in.");
        }

        private void UpdateProfileIsExecuting(bool isExecuting)
        {
            if (isExecuting)
            {
                Dialogs.Instance.ShowMessage("Bezig met updaten van je profiel...");
            }
            else
            {
                Dialogs.Instance.Dismiss();
            }
        }

        private void UpdateProfileThrownExceptions(Exception exception)
        {
            Dialogs.Instance.ShowAlert("Error", exception.Message, "OK");
        }

        private string ValidateEmail(string emailAddress)
        {
            if (string.IsNullOrEmpty(emailAddress))
            {
                return "E-mailadres is verplicht";
            }

            string regEmail = @".+\@.+\..+";

            var match = Regex.Match(emailAddress, regEmail);
            return match.Success ? null : "Ongeldig e-mailadres";
        }

        /// <summary>
        /// Empty is valid because the postal code is optional.
        /// </summary>
        private string ValidatePostalCode(string postalcode)
        {
            if (string.IsNullOrEmpty(postalcode))
            {
                // not validating empty postalcodes
                return null;
            }

            // Matched against the lowercased input: four digits not starting with 0, one optional
            // space, then two letters that may not be sa, sd or ss. Example: "1234 AB" becomes
            // "1234 ab", matches, and returns null. "0123AB" and "1234 SS" fail.
            var regPostalcode = @"^[1-9][0-9]{3} ?(?!sa|sd|ss)[a-z]{2}$";

            var match = Regex.Match(postalcode.ToLower(), regPostalcode);
            return match.Success ? null : "Ongeldige postcode";
        }

        /// <summary>
        /// Example: "A" returns the minimum-length error and "Al" returns null. Whitespace counts,
        /// so "  " passes.
        /// </summary>
        private string ValidateName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return "Naam is verplicht";
            }

            return name.Length < 2 ? "Naam moet minimaal 2 karakters zijn" : null;
        }

        /// <summary>
        /// The first three fields are always added, even when their values are null, which keeps
        /// indexes 0 to 2 fixed. The remaining fields are added only when non-blank, so the list
        /// holds 3 to 7 items and their positions after index 2 vary.
        /// </summary>
        private ReactiveList<ReactiveProfileFieldViewModel> CreateDataList(UserProfile profile)
        {
            var reactiveList = new ReactiveList<ReactiveProfileFieldViewModel>();
            reactiveList.Add(new ReactiveProfileFieldViewModel("VOORNAAM", profile.FirstName, ""));
            reactiveList.Add(new ReactiveProfileFieldViewModel("E-MAIL", profile.Email, ""));
            reactiveList.Add(new ReactiveProfileFieldViewModel("POSTCODE", profile.PostalCode, ""));
            // filter profiledata if not null
            if (!string.IsNullOrWhiteSpace(profile.Infix))
            {
                reactiveList.Add(new ReactiveProfileFieldViewModel("TUSSENVOEGSEL", profile.Infix, ""));
            }

            if (!string.IsNullOrWhiteSpace(profile.LastName))
            {
                reactiveList.Add(new ReactiveProfileFieldViewModel("ACHTERNAAM", profile.LastName, ""));
            }

            if (!string.IsNullOrWhiteSpace(profile.HouseNumber))
            {
                reactiveList.Add(new ReactiveProfileFieldViewModel("HUISNUMMER", profile.HouseNumber, ""));
            }

            if (!string.IsNullOrWhiteSpace(profile.PhoneNumber))
            {
                reactiveList.Add(new ReactiveProfileFieldViewModel("TELEFOONNUMMER", profile.PhoneNumber, ""));
            }
            return reactiveList;
        }

        public void PrivacyButtonClick()
        {
            // The Uri constructor throws if the configured setting is null or not an absolute URI.
            uriService.OpenUrl(new Uri(remoteConfig.GetStringSetting(RemoteConfigKey.PrivacyUrl)), "privacy_statement");
        }
    }

}
