/*
 * Exposes both release lookups without parameters, so callers pass no secret, group or token.
 */
using System;

namespace SelneNix
{
    public interface IAppCenterRestClient
    {
        IObservable<ReleaseDetails> GetLatestPublicRelease();
        IObservable<BasicReleaseDetails> GetLatestReleases();
    }
}
