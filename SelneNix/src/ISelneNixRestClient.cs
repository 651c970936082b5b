/*
 * Client-facing counterpart of the backend API. Register, update and step actions return a
 * UserProfile, where the raw API returns a RegisterProfileResponse or a string. Start-flow calls
 * take whole model objects where the raw API takes ids.
 */
using System.Collections.Generic;
using System.Reactive;

namespace SelneNix
{
    /// <summary>
    /// Wraps ISelneNixApi and adds access token handling.
    /// </summary>
    public interface ISelneNixRestClient
    {
        bool HasAccessToken { get; }

        void ClearAccessToken();

        void SetAccessToken(string accessToken);

        System.IObservable<UserProfile> GetProfile();

        /// <summary>
        /// Takes the same update object as UpdateProfile, while the raw register route takes client
        /// credentials and a skip flag instead.
        /// </summary>
        System.IObservable<UserProfile> RegisterProfile(PostUserProfileUpdate userProfileUpdate);

        System.IObservable<UserProfile> UpdateProfile(PostUserProfileUpdate userProfileUpdate);

        System.IObservable<PreventionSubjectProgress> GetPreventionSubjectProgress(int preventionSubjectId);

        System.IObservable<UserProfile> HandlePreventionSubjectStepAction(int preventionStepId, PostPreventionSubjectStepAction postData);

        System.IObservable<List<Message>> GetMessages(long offset = 0);

        System.IObservable<List<PreventionSubject>> GetPreventionSubjects();

        /// <summary>
        /// Takes the subject itself, while the raw API call needs only its integer id.
        /// </summary>
        System.IObservable<string> StartPreventionSubjectFlow(PreventionSubject preventionSubject);

        System.IObservable<List<Notification>> GetNotifications();

        System.IObservable<List<PreventionTool>> GetPreventionTools();

        System.Threading.Tasks.Task<List<PreventionTool>> GetPreventionToolsAsync();

        System.IObservable<string> StartNotificationFlow(Notification notification);

        System.IObservable<string> StopConversation();
    }
}
