/*
 * Records a view of the first onboarding screen when constructed and holds no other state.
 */
using System;
using ReactiveUI;

namespace SelneNix
{
    public class OnBoardingStartViewModel : ReactiveObject, IActivatableViewModel
    {
        public ViewModelActivator Activator { get; } = new ViewModelActivator();

        public OnBoardingStartViewModel()
        {

            FirebaseHelper.TrackScreen("OnBoardingStart");

        }
    }
}
