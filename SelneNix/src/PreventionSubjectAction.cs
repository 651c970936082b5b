/*
 * Deserialised action that a step allows, with its id, a type enum read from the type field, and a
 * display title.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace SelneNix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PreventionSubjectAction
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("type")]
        public PreventionSubjectStepActionType Type { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }
    }
}
