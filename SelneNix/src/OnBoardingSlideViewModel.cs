/*
 * Drives one onboarding slide that asks for a single profile field. The constructor looks up the
 * slide's definition in OnBoardingSlide.Slides by its one-based number and copies its profile
 * property and texts. While the view model is activated, each change of EditableValue is
 * validated: Error shows the message, and ButtonEnabled is true only when the message is empty.
 * Which rule applies depends on the slide's ProfileProperty.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using ReactiveUI;
using Splat;

namespace SelneNix
{
    public class OnBoardingSlideViewModel : ReactiveObject, IActivatableViewModel
    {
        private readonly IRemoteConfigService remoteConfig;
        private readonly ISelneNixRestClient restClient;

        /// <summary>
        /// One-based: slide 1 reads Slides[0].
        /// </summary>
        public readonly int SlideNumber;

        public readonly ProfileProperty ProfileProperty;

        

        public ViewModelActivator Activator { get; } = new ViewModelActivator();

        #region ViewModelProperties

        private string _title;

        public string Title
        {
            get { return _title; }
            set { this.RaiseAndSetIfChanged(ref _title, value); }
        }

        private string _label;

        public string Label
        {
            get { return _label; }
            set { this.RaiseAndSetIfChanged(ref _label, value); }
        }

        /// <summary>
        /// Starts empty so that no message shows before activation.
        /// </summary>
        private string _error = "";

        public string Error
        {
            get { return _error; }
            set { this.RaiseAndSetIfChanged(ref _error, value); }
        }

        private string _editableValue;

        public string EditableValue
        {
            get { return _editableValue; }
            set { this.RaiseAndSetIfChanged(ref _editableValue, value); }
        }

        private string _nextButtonText;
        public string NextButtonText
        {
            get { return _nextButtonText; }
            set { this.RaiseAndSetIfChanged(ref _nextButtonText, value); }
        }

        private bool _buttonEnabled;

        public bool ButtonEnabled
        {
            get { return _buttonEnabled; }
            set { this.RaiseAndSetIfChanged(ref _buttonEnabled, value); }
        }


        private string _explanation;
        public string Explanation
        {
            get { return _explanation; }
            set { this.RaiseAndSetIfChanged(ref _explanation, value); }
        }

        #endregion

        public OnBoardingSlideViewModel(int slideNumber)
        {
            remoteConfig = Splat.Locator.Current.GetService<IRemoteConfigService>();
            restClient = Splat.Locator.Current.GetService<ISelneNixRestClient>();

            SlideNumber = slideNumber;
            // A slide number below 1 or past the end of Slides throws here.
            ProfileProperty = OnBoardingSlide.Slides[slideNumber-1].ProfileProperty;
            Title = OnBoardingSlide.Slides[slideNumber - 1].Title;
            Label = OnBoardingSlide.Slides[slideNumber - 1].Label;
            Explanation = OnBoardingSlide.Slides[slideNumber - 1].Explanation;
            NextButtonText = OnBoardingSlide.Slides[slideNumber - 1].ButtonText; 

            // The screen name is built from the slide's Label, so two slides with the same label
            // are tracked under one name.
            FirebaseHelper.TrackScreen("OnBoardingScreen_" + Label);

            this.WhenActivated(d =>
            {
                // The initial null EditableValue is validated too, so required fields show their
                // error and keep the button disabled right after activation.
                this.WhenAnyValue(vm => vm.EditableValue)
                    .Select(Validate)
                    .Do(error => Error = error)
                    .Select(error => string.IsNullOrEmpty(error))
                    .Subscribe(buttonEnabled =>
                    {
                        ButtonEnabled = buttonEnabled;
                    })
                    .DisposeWith(d);

                
            });
        }


        /// <summary>
        /// Returns an empty string for valid input and a message otherwise; the result feeds both
        /// Error and ButtonEnabled.
        /// </summary>
        private string Validate(string value)
        {
            switch (ProfileProperty)
            {
                case ProfileProperty.FirstName:
                    // A name needs at least 2 characters: "A" fails and "Al" passes. Whitespace
                    // counts toward the length.
                    if (string.IsNullOrEmpty(value))
                    {
                        return "Naam is verplicht";
                    }
                    else if (value.Length < 2)
                    {
                        return "Naam moet minimaal 2 karakters zijn";
                    }

                    return "";

                case ProfileProperty.Email:
                    if (string.IsNullOrEmpty(value))
                    {
                        return "E-mailadres is verplicht";
                    }
                    else
                    {
                        string pattern = @".+\@.+\..+";
                        if (Regex.Match(value, pattern).Success)
                        {
                            return "";
                        }
                    }

                    return "Ongeldig e-mailadres";

                case ProfileProperty.PostalCode:
                    if (string.IsNullOrEmpty(value))
                    {
                        return "Postcode is verplicht";
                    }
                    else
                    {
                        // Same rule as NotificationViewModel.ValidatePostalCode: lowercased, first
                        // digit 1-9, optional space, and two letters other than sa, sd or ss.
                        string pattern = @"^[1-9][0-9]{3} ?(?!sa|sd|ss)[a-z]{2}$";
                        if (Regex.Match(value.ToLower(), pattern).Success)
                        {
                            return "";
                        }
                    }

                    return "Ongeldige postcode";

                // Any other property is accepted as is, including empty input, so the button is
                // enabled.
                default:
                    return "";
            }
        }

    }
}
