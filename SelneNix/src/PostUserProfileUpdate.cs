/*
 * Request body for profile registration and updates; with opt-in serialization only the four
 * JsonProperty fields are written. It can be filled from a UserProfile, from three strings, or one
 * field at a time through SetProperty.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace SelneNix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PostUserProfileUpdate
    {
        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("postalCode")]
        public string PostalCode { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// Nullable, so an unset value stays distinct from an explicit false.
        /// </summary>
        [JsonProperty("newsletterOptIn")]
        public bool? NewsletterOptIn { get; set; }

        public PostUserProfileUpdate() { }

        /// <summary>
        /// NewsletterOptIn is not copied and stays null.
        /// </summary>
        public PostUserProfileUpdate(UserProfile userProfile)
        {
            FirstName = userProfile.FirstName;
            PostalCode = userProfile.PostalCode;
            Email = userProfile.Email;
        }

        public PostUserProfileUpdate(string firstName, string postalCode, string email)
        {
            FirstName = firstName;
            PostalCode = postalCode;
            Email = email;
        }

        public void SetProperty(ProfileProperty profileProperty, string value)
        {
            // A ProfileProperty value without a case here leaves the object unchanged.
            switch (profileProperty)
            {
                case ProfileProperty.FirstName:
                    FirstName = value;
                    break;
                case ProfileProperty.Email:
                    Email = value;
                    break;
                case ProfileProperty.PostalCode:
                    PostalCode = value;
                    break;                
            }
        }
    }
}
