/*
 * Records a view of the final onboarding screen when constructed and holds no other state.
 */
using ReactiveUI;

namespace SelneNix
{
    public class OnBoardingEndViewModel : ReactiveObject, IActivatableViewModel
    {
        public ViewModelActivator Activator { get; } = new ViewModelActivator();

        public OnBoardingEndViewModel()
        {

            FirebaseHelper.TrackScreen("OnBoardingEnd");

        }
    }
}
