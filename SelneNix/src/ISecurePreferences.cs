/*
 * Persisted user state: the API access token, a long offset for paging messages, and flags for
 * screens already seen, plus a Clear operation.
 */
using ReactiveUI;
using Splat;

namespace SelneNix
{
    public interface ISecurePreferences : IReactiveObject, IEnableLogger
    {
        string AccessToken { get; set; }

        long NextMessageOffset { get; set; }
        bool SeenProfile { get; set; }
        bool SeenAcceptNotificationMessage { get; set; }
        bool SeenOnBoarding { get; set; }

        void Clear();
    }
}
