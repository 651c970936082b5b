using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using ReactiveUI;
using Fragment = Android.Support.V4.App.Fragment;

namespace SelneNix.Droid
{
    /// <summary>
    /// Onboarding pages in order: start, one per OnBoardingSlide.Slides entry, consent, end. The
    /// slides fill OnBoardingViewModel's PostUserProfileUpdate; the end page registers the profile
    /// and on success opens the main screen.
    /// </summary>
    [Activity(Theme = "@style/Theme.SelneNix.Fullscreen")]
    public class OnBoardingActivity : BaseActivity<OnBoardingViewModel>, IOnBoardingSlideListener
    {
        int page;
        readonly Dictionary<int, Fragment> pages = new Dictionary<int, Fragment>();

        int LastPage => OnBoardingSlide.Slides.Count + OnBoardingConsentFragment.AdditionalSlides - 1;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            ViewModel = new OnBoardingViewModel();

            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_onboarding);

            ShowPage(0);

            this.WhenActivated(d =>
            {
                ViewModel.UpdateProfile
                    .Where(userProfile => userProfile != null)
                    .Subscribe(_ =>
                    {
                        StartActivity(new Intent(this, typeof(MainActivity)));
                        Finish();
                    })
                    .DisposeWith(d);
            });
        }

        protected override void OnResume()
        {
            base.OnResume();
            FirebaseHelper.TrackScreen(Screen.OnBoarding);
        }

        void ShowPage(int index)
        {
            var transaction = SupportFragmentManager.BeginTransaction();
            if (pages.TryGetValue(page, out var shown))
                transaction.Detach(shown);
            page = index;

            // As the pages of a pager: each is made once and keeps what was typed on it.
            if (pages.TryGetValue(page, out var fragment))
            {
                transaction.Attach(fragment).Commit();
                return;
            }
            if (page == 0)
                fragment = new OnBoardingStartFragment();
            else if (page <= OnBoardingSlide.Slides.Count)
                fragment = OnBoardingSlideFragment.NewInstance(page);
            else if (page < LastPage)
                fragment = OnBoardingConsentFragment.NewInstance();
            else
                fragment = new OnBoardingEndFragment();
            ((IOnBoardingSlide)fragment).OnBoardingSlideListener = this;
            pages[page] = fragment;

            transaction.Add(Resource.Id.onboarding_container, fragment).Commit();
        }

        public override void OnBackPressed() => OnBackButtonClicked();

        public void OnBackButtonClicked()
        {
            if (page == 0)
                base.OnBackPressed();
            else
                ShowPage(page - 1);
        }

        public void OnStartButtonClicked()
        {
            if (page < LastPage)
                ShowPage(page + 1);
            else
                Observable.Return(ViewModel.PostUserProfileUpdate).InvokeCommand(ViewModel.UpdateProfile);
        }

        public void OnCancelButtonClicked() => Finish();

        public void OnNextButtonClicked(ProfileProperty profileProperty, string value)
        {
            ViewModel.PostUserProfileUpdate.SetProperty(profileProperty, value);
            ShowPage(page + 1);
        }
    }
}
