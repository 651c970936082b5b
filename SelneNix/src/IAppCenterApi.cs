/*
 * Declares the Refit routes for the release-distribution service. One reads the latest public
 * release of a distribution group from the app secret and group id. The other lists recent
 * releases of a fixed owner and app, sending the token as the X-API-Token header.
 */
using Refit;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Net.Http;
using System;

namespace SelneNix
{
    public interface IAppCenterApi
    {
        [Get("/public/sdk/apps/{appSecret}/distribution_groups/{distributionGroupId}/releases/latest")]
        IObservable<ReleaseDetails> GetLatestPublicRelease(string appSecret, string distributionGroupId);

        [Get("/apps/example-owner/example-app/recent_releases")]
        IObservable<IList<BasicReleaseDetails>> GetLatestReleases([Header("X-API-Token")] string apiToken);
    }
}
