/*
 * Opt-in serialization means only the members marked with JsonProperty are read or written. Each
 * one maps to a camelCase key.
 */
using System;
using Newtonsoft.Json;

namespace SelneNix 
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Notification
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("subjectId")]
        public int SubjectId { get; set; }

        [JsonProperty("stepId")]
        public int StepId { get; set; }

        [JsonProperty("screenName")]
        public string ScreenName { get; set; }

        /// <summary>
        /// Nullable, so a missing or null "toolId" stays null instead of becoming 0.
        /// </summary>
        [JsonProperty("toolId")]
        public int? ToolId { get; set; }

        [JsonProperty("yesButtonText")]
        public string YesButtonText { get; set; }

        [JsonProperty("noButtonText")]
        public string NoButtonText { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        /// <summary>
        /// Json.NET parses this timestamp from its JSON string form.
        /// </summary>
        [JsonProperty("sendAt")]
        public DateTime SendAt { get; set; }
    }
}
