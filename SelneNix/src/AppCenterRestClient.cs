/*
 * Reads release information from the App Center API through a Refit client, choosing the app
 * secret and distribution group by platform in the constructor. One call asks for the latest
 * public release of that group; the other fetches the release list with the API token and keeps
 * the first release that lists the same group.
 */
using System;
using System.Reactive.Linq;
using Refit;
using Akavache;
using Splat;
using System.Linq;
using ReactiveUI;

namespace SelneNix
{
    public class AppCenterRestClient : IAppCenterRestClient
    {
        protected IAppCenterApi Api;
        private readonly string apiToken;
        private readonly string appSecret;
        private readonly string distributionGroupId;

        public AppCenterRestClient(AppPlatform appPlatform)
        {
            Api = RestService.For<IAppCenterApi>(App.AppCenterApiUrl, new RefitSettings(new NewtonsoftJsonContentSerializer()));
            apiToken = "YOUR_APPCENTER_API_TOKEN";
            // A platform other than Android or iOS leaves both fields null.
            switch (appPlatform)
            {
                case AppPlatform.Android:
                    appSecret = "YOUR_ANDROID_APP_SECRET";
                    distributionGroupId = "YOUR_ANDROID_DISTRIBUTION_GROUP_ID";
                    break;                
                case AppPlatform.iOS:
                    appSecret = "YOUR_IOS_APP_SECRET";
                    distributionGroupId = "YOUR_IOS_DISTRIBUTION_GROUP_ID";
                    break;
            }
        }

        public IObservable<ReleaseDetails> GetLatestPublicRelease() => Api.GetLatestPublicRelease(appSecret, distributionGroupId);

        public IObservable<BasicReleaseDetails> GetLatestReleases() =>
            Api.GetLatestReleases(apiToken)
                .Select(releases => {
                    // If no release lists this group, First throws and the observable ends with
                    // that error.
                    return releases.First(release => release.DistributionGroups.Any(group => group.Id == distributionGroupId));
                });
    }
}
