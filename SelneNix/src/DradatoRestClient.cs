/*
 * Wraps the app's backend API in observables that share one HttpClient, whose default
 * Authorization header carries the bearer token for every Refit call. The token is loaded from
 * secure preferences at construction and kept in step with them by SetAccessToken and
 * ClearAccessToken. Profile, subject list and subject progress reads go through Akavache's secure
 * cache, so they can emit a cached value and then the fetched one. Registration chains into a
 * profile update and then a profile reload.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Refit;
using Newtonsoft.Json;
using System.Net.Http;
using Akavache;
using Splat;

namespace SelneNix
{
    public class DradatoRestClient : ISelneNixRestClient
	{
        private readonly ISelneNixApi api;
        private readonly HttpClient client;
        private readonly ISecurePreferences securePreferences;

        private const string savedSolutionsCacheKey = "SavedSolutions";
        private const string preventionAdviceCacheKey = "PreventionAdvice";
        private const string profileCacheKey = "Profile";
        private const string preventionSubjectsCacheKey = "PreventionSubjects";
        private const string preventionSubjectProgressCacheKey = "PreventionSubjectProgress_";
        private const string SolutionCachePrefixKey = "Solution_";

        /// <summary>
        /// True once any non-empty token has been set, and until ClearAccessToken runs.
        /// </summary>
        public bool HasAccessToken => client.DefaultRequestHeaders.Authorization != null;

        public DradatoRestClient()
        {
            // The message handler comes from the Splat locator, so it must be registered before
            // this client is built.
            var clientHandler = Locator.Current.GetService<HttpMessageHandler>();
            client = new HttpClient(clientHandler)
            {
                BaseAddress = new Uri(App.SelneNixApiUrl)
            };
            client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.AcceptEncoding.Add(new System.Net.Http.Headers.StringWithQualityHeaderValue("gzip"));

            securePreferences = Locator.Current.GetService<ISecurePreferences>();
            // Uses whatever token the preferences hold at this moment; null or empty leaves the
            // client without a header.
            SetAccessToken(securePreferences.AccessToken);

            api = RestService.For<ISelneNixApi>(client, new RefitSettings
            {
                ContentSerializer = new NewtonsoftJsonContentSerializer(App.DefaultJsonSerializerSettings())
            });
        }

        public void ClearAccessToken()
        {
            client.DefaultRequestHeaders.Authorization = null;
            securePreferences.AccessToken = null;
        }

        public void SetAccessToken(string accessToken)
        {
            // Null or empty is ignored, so this can't clear a token; ClearAccessToken does that.
            if (string.IsNullOrEmpty(accessToken))
            {
                return;
            }
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", accessToken);
            // Writing the preference also lets SecurePreferences persist the new token.
            securePreferences.AccessToken = accessToken;
        }

        /// <summary>
        /// Emits the cached profile first, then the fetched one. Null results are dropped, and each
        /// emitted profile sets the analytics user id.
        /// </summary>
        public IObservable<UserProfile> GetProfile() =>
            BlobCache.Secure    
                .GetAndFetchLatest(profileCacheKey, 
                    () => api.GetProfile())
                .Where(profile => profile != null)
                .Do(profile => 
                {   
                    FirebaseHelper.SetUserId(profile.Id.ToString());
                });

        /// <summary>
        /// Order matters: the token from the registration response is set on the client before
        /// UpdateProfile is called, so the update is sent with the bearer header. Switch then
        /// follows the update, which itself switches to GetProfile.
        /// </summary>
        public IObservable<UserProfile> RegisterProfile(PostUserProfileUpdate userProfileUpdate) =>
            api.RegisterProfile("YOUR_CLIENT_ID", "YOUR_CLIENT_SECRET", true)
                .Do(_ => FirebaseHelper.TrackEvent(FirebaseEventName.RegistrationStarted))
                .Do(response => SetAccessToken(response.Token))
                .Select(response => UpdateProfile(userProfileUpdate))
                .Switch();

        /// <summary>
        /// The update response itself is discarded; what comes out is whatever GetProfile emits.
        /// </summary>
        public IObservable<UserProfile> UpdateProfile(PostUserProfileUpdate userProfileUpdate) =>
            api.UpdateProfile(userProfileUpdate)
                .Select(response => GetProfile()).Switch();

        public IObservable<PreventionSubjectProgress> GetPreventionSubjectProgress(int preventionSubjectId) =>
            BlobCache.Secure
                .GetAndFetchLatest(preventionSubjectProgressCacheKey + preventionSubjectId, 
                    () => api.GetPreventionSubjectProgress(preventionSubjectId));

        public IObservable<UserProfile> HandlePreventionSubjectStepAction(int preventionStepId, PostPreventionSubjectStepAction postData) =>
             api.HandlePreventionSubjectStepAction(preventionStepId, postData)
                .Select(response => ProfileManager.Instance.RegisterOrRefreshProfile.Execute()).Switch();

        public IObservable<List<Message>> GetMessages(long offset = 0) => api.GetMessages(offset);

        public IObservable<List<PreventionSubject>> GetPreventionSubjects() =>
            BlobCache.Secure
                .GetAndFetchLatest(preventionSubjectsCacheKey, () => api.GetPreventionSubjects());

        public IObservable<string> StartPreventionSubjectFlow(PreventionSubject preventionSubject) =>
            api.StartPreventionSubjectFlow(preventionSubject.Id);

        public IObservable<List<Notification>> GetNotifications() => api.GetNotifications();
        public IObservable<string> StartNotificationFlow(Notification notification) => api.StartNotificationFlow(notification.Id);
        public IObservable<string> StopConversation() => api.StopConversation();

        public IObservable<List<PreventionTool>> GetPreventionTools() => api.GetPreventionTools();
        public Task<List<PreventionTool>> GetPreventionToolsAsync() => api.GetPreventionToolsAsync();
    }
}
