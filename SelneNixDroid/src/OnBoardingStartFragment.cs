using System;
using System.Reactive.Disposables;
using Android.OS;
using Android.Views;
using Android.Widget;
using ReactiveUI;
using ReactiveUI.AndroidSupport;

namespace SelneNix.Droid
{
    /// <summary>
    /// First onboarding page. Its only action is Start, forwarded to OnBoardingSlideListener, which
    /// must be set before the tap.
    /// </summary>
    public class OnBoardingStartFragment : ReactiveFragment<OnBoardingStartViewModel>, IOnBoardingSlide
    {
        Button StartButton { get; set; }

        public IOnBoardingSlideListener OnBoardingSlideListener { get; set; }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // Set before base.OnCreate so the view model exists when activation begins.
            ViewModel = new OnBoardingStartViewModel();

            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_onboarding_start, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            this.WireUpControlsLocal(view);

            this.WhenActivated(d =>
            {
                StartButton.Events().Click
                    .Subscribe(_ => OnBoardingSlideListener.OnStartButtonClicked())
                    .DisposeWith(d);
            });
        }
    }
}
