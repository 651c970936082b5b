/*
 * An onboarding slide holds a listener that receives its button clicks. The next click also passes
 * the profile property being collected and the entered value.
 */
namespace SelneNix
{
    public interface IOnBoardingSlide
    {
        IOnBoardingSlideListener OnBoardingSlideListener { get; set; }
    }

    public interface IOnBoardingSlideListener
    {
        void OnBackButtonClicked();
        void OnStartButtonClicked();
        void OnCancelButtonClicked();
        void OnNextButtonClicked(ProfileProperty profileProperty, string value);
    }

}
