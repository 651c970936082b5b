/*
 * Refit declaration of the backend routes for profile, messages, prevention subjects and steps,
 * notifications and tools. Each method maps to one HTTP route. A braced route segment is filled
 * from the parameter with the same name.
 */
using System.Collections.Generic;
using System.Reactive;
using Refit;
using System.Threading.Tasks;

namespace SelneNix
{
    public interface ISelneNixApi
    {
        [Get("/profile")]
        System.IObservable<UserProfile> GetProfile();

        /// <summary>
        /// None of these three parameters appears in the route, so Refit sends the credentials and
        /// the skip flag as query parameters.
        /// </summary>
        [Put("/profile/register")]
        System.IObservable<RegisterProfileResponse> RegisterProfile(string client_id, string client_secret, bool skip_conversation);

        [Post("/profile/update")]
        System.IObservable<RegisterProfileResponse> UpdateProfile(PostUserProfileUpdate userProfile);

        [Get("/profile/prevention-subject/{preventionSubjectId}")]
        System.IObservable<PreventionSubjectProgress> GetPreventionSubjectProgress(int preventionSubjectId);

        /// <summary>
        /// The step id fills the route, while the action object travels as the request's other
        /// argument, and the reply is read as a raw string.
        /// </summary>
        [Post("/profile/prevention-step/{preventionStepId}/handle-action")]
        System.IObservable<string> HandlePreventionSubjectStepAction(int preventionStepId, PostPreventionSubjectStepAction action);

        /// <summary>
        /// The offset is not in the route, so it goes as a query parameter; when omitted it is 0.
        /// </summary>
        [Get("/messages")]
        System.IObservable<List<Message>> GetMessages(long offset = 0);

        [Get("/prevention-subjects")]
        System.IObservable<List<PreventionSubject>> GetPreventionSubjects();

        /// <summary>
        /// Start-flow and stop calls return the response body as a plain string rather than a
        /// model.
        /// </summary>
        [Put("/prevention-subject/{preventionSubjectId}/start-flow")]
        System.IObservable<string> StartPreventionSubjectFlow(int preventionSubjectId);

        [Get("/notifications")]
        System.IObservable<List<Notification>> GetNotifications();

        [Put("/notification/{notificationId}/start-flow")]
        System.IObservable<string> StartNotificationFlow(int notificationId);

        [Put("/message/stop-flows")]
        System.IObservable<string> StopConversation();

        [Get("/prevention-tools")]
        System.IObservable<List<PreventionTool>> GetPreventionTools();

        /// <summary>
        /// Same route as GetPreventionTools, returned as a Task for async/await callers instead of
        /// an observable.
        /// </summary>
        [Get("/prevention-tools")]
        Task<List<PreventionTool>> GetPreventionToolsAsync();
    }
}
