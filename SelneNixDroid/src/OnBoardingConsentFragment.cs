/*
 * Shows an onboarding consent slide with an HTML description whose links can be tapped, a checkbox
 * that gates the Next button, and a row of page dots. OnViewCreated wires the controls and draws
 * the dots. On activation it binds the checkbox, the view model's description text and both
 * buttons, and forwards the clicks to the IOnBoardingSlideListener the host assigns.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Support.V4.App;
using Android.Text.Method;
using ReactiveUI;
using ReactiveUI.AndroidSupport;
using Android.Views;
using Android.Widget;

namespace SelneNix.Droid
{
    /// <summary>
    /// Gives the host a way to attach the listener that a slide's button clicks are forwarded to.
    /// </summary>
    internal interface IOnBoardingSlide
    {
        IOnBoardingSlideListener OnBoardingSlideListener { get; set; }
    }

    public class OnBoardingConsentFragment : ReactiveFragment<OnBoardingConsentViewModel>, IOnBoardingSlide
    {
        public const string SlideNumberExtra = "SlideNumber";
        /// <summary>
        /// Extra dots beyond the OnBoardingSlide.Slides count, so with 4 slides the indicator shows
        /// 7 dots.
        /// </summary>
        public const int AdditionalSlides = 3;

        private int dotsCount;
        private ImageView[] dots;

        TextView TitleTextView { get; set; }
        TextView DescriptionTextView { get; set; }
        ImageView BackImageView { get; set; }
        Button CancelButton { get; set; }
        Button NextButton { get; set; }
        CheckBox ComplianceCheckBox { get; set; }
        LinearLayout ViewPagerCountDots { get; set; }

        public IOnBoardingSlideListener OnBoardingSlideListener { get; set; }

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            // Assigned before base.OnCreate so the view model exists before the view and its
            // bindings are set up.
            this.ViewModel = new OnBoardingConsentViewModel();

            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_onboarding_consent, container, false);
        }

        public override void OnViewCreated(View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            this.WireUpControlsLocal(view);

            // Dots are drawn only when the layout holds the dot container, and index Slides.Count
            // + 1 is the one highlighted.
            if (ViewPagerCountDots != null)
            {
                SetupPagerIndicator(OnBoardingSlide.Slides.Count + 1);
            }

            DescriptionTextView.MovementMethod = new LinkMovementMethod();


            // Every subscription is added to d, so it is disposed when the fragment deactivates.
            this.WhenActivated(d =>
            {
                // Next stays disabled until the consent box is ticked.
                this.WhenAnyValue(f => f.ComplianceCheckBox.Checked)
                    .Subscribe(enabled =>
                    {
                        NextButton.Enabled = enabled;
                    })
                    .DisposeWith(d);

                // Each new description value goes through FromHtml before it is shown.
                this.WhenAnyValue(f => f.ViewModel.DescriptionText)
                    .Select(text => text.FromHtml())
                    .Subscribe(text =>
                    {
                        DescriptionTextView.SetText(text, TextView.BufferType.Normal);
                    })
                    .DisposeWith(d);

                BackImageView.Events().Click
                    .Subscribe(_ =>
                    {
                        // OnBoardingSlideListener is used without a null check, so the host must
                        // assign it before the user can tap.
                        OnBoardingSlideListener.OnBackButtonClicked();
                    })
                    .DisposeWith(d);

                NextButton.Events().Click
                    .Subscribe(_ =>
                    {
                        OnBoardingSlideListener.OnStartButtonClicked();
                    })
                    .DisposeWith(d);
            });
        }

        public static OnBoardingConsentFragment NewInstance()
        {
            return new OnBoardingConsentFragment();
        }

        /// <summary>
        /// Builds dotsCount unselected dots in the container and marks the one at index activeSlide
        /// as selected, so activeSlide must be below dotsCount. With 4 slides, dotsCount is 7 and
        /// OnViewCreated passes 5, so the sixth of seven dots is highlighted.
        /// </summary>
        public void SetupPagerIndicator(int activeSlide)
        {
            dotsCount = OnBoardingSlide.Slides.Count + AdditionalSlides;
            dots = new ImageView[dotsCount];

            for (int i = 0; i < dotsCount; i++)
            {
                dots[i] = new ImageView(Activity);
                dots[i].SetImageResource(Resource.Mipmap.item_unselected);

                LinearLayout.LayoutParams parameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
                parameters.SetMargins(8, 0, 8, 0);

                ViewPagerCountDots.AddView(dots[i], parameters);
            }

            dots[activeSlide].SetImageResource(Resource.Mipmap.item_selected);
        }
    }
}
