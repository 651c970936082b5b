/*
 * Deserialised user profile with name, contact and address fields, a registration flag and
 * per-subject progress, plus helpers that build display strings.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using ReactiveUI;

namespace SelneNix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class UserProfile
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        
        [JsonProperty("firstName")]
        public string FirstName { get; set; }
        
        [JsonProperty("infix")]
        public string Infix { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        [JsonProperty("phoneNumber")]
        public string PhoneNumber { get; set; }

        [JsonProperty("postalCode")]
        public string PostalCode { get; set; }

        [JsonProperty("houseNumber")]
        public string HouseNumber { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("registrationCompleted")]
        public bool RegistrationCompleted { get; set; }

        [JsonProperty("subjectsProgress")]
        public List<PreventionSubjectProgress> PreventionSubjectProgress { get; set; }

        public string GetFullName() => Join(FirstName, Infix, LastName);

        /// <summary>
        /// Puts the postal code before the house number; for example, "1234AB" and "5" give "1234AB
        /// 5".
        /// </summary>
        public string GetAddress() => Join(PostalCode, HouseNumber);

        /// <summary>
        /// Drops null, empty and whitespace parts and joins the rest with single spaces. For
        /// example, FirstName "A", Infix null and LastName "C" give "A C"; if every part is empty,
        /// the result is an empty string.
        /// </summary>
        private static string Join(params string[] parts) => string.Join(" ", parts.Where(part => !string.IsNullOrWhiteSpace(part)));
    }
}
