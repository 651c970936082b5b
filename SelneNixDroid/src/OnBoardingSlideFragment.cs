using System;
using System.Reactive.Disposables;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;
using ReactiveUI;
using ReactiveUI.AndroidSupport;

namespace SelneNix.Droid
{
    /// <summary>
    /// One onboarding question; Next hands the slide's profile field and the typed value to the
    /// listener.
    /// </summary>
    public class OnBoardingSlideFragment : ReactiveFragment<OnBoardingSlideViewModel>, IOnBoardingSlide
    {
        ImageView BackImageView { get; set; }
        TextView TitleTextView { get; set; }
        TextInputLayout InputLayout { get; set; }
        TextInputEditText InputEditText { get; set; }
        TextView ExplanationTextView { get; set; }
        Button NextButton { get; set; }

        /// <summary>
        /// Must be assigned before the user taps Back or Next, since both handlers call it
        /// directly.
        /// </summary>
        public IOnBoardingSlideListener OnBoardingSlideListener { get; set; }

        /// <summary>
        /// slideNumber is 1-based, as OnBoardingSlideViewModel takes it.
        /// </summary>
        public static OnBoardingSlideFragment NewInstance(int slideNumber)
        {
            // The slide number is kept in Arguments so that a recreated fragment can read it back
            // in OnCreate.
            var args = new Bundle();
            args.PutInt(OnBoardingConsentFragment.SlideNumberExtra, slideNumber);
            return new OnBoardingSlideFragment { Arguments = args };
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // Arguments must hold the slide number, so create this fragment through NewInstance. A
            // missing key reads as 0.
            ViewModel = new OnBoardingSlideViewModel(Arguments.GetInt(OnBoardingConsentFragment.SlideNumberExtra));

            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_onboarding_slide, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            this.WireUpControlsLocal(view);

            this.WhenActivated(d =>
            {
                this.OneWayBind(ViewModel, vm => vm.Title, f => f.TitleTextView.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.Label, f => f.InputLayout.Hint).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.Error, f => f.InputLayout.Error).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.Explanation, f => f.ExplanationTextView.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.NextButtonText, f => f.NextButton.Text).DisposeWith(d);
                // Whether Next can be tapped is decided by the view model, not by this fragment.
                this.OneWayBind(ViewModel, vm => vm.ButtonEnabled, f => f.NextButton.Enabled).DisposeWith(d);
                // Two-way binding: typed text flows into EditableValue, which Next then hands to
                // the listener.
                this.Bind(ViewModel, vm => vm.EditableValue, f => f.InputEditText.Text).DisposeWith(d);

                BackImageView.Events().Click
                    .Subscribe(_ => OnBoardingSlideListener.OnBackButtonClicked())
                    .DisposeWith(d);

                // ProfileProperty and EditableValue are read at tap time, so the listener gets the
                // latest typed value.
                NextButton.Events().Click
                    .Subscribe(_ => OnBoardingSlideListener.OnNextButtonClicked(ViewModel.ProfileProperty, ViewModel.EditableValue))
                    .DisposeWith(d);
            });
        }
    }
}
