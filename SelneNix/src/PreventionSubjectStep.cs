/*
 * One step of a prevention subject, deserialised from JSON with opt-in members: texts, image
 * references, icon data, a status enum and the actions allowed on it. It derives from
 * ReactiveObject, but its auto-properties raise no change notifications of their own.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using ReactiveUI;

namespace SelneNix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PreventionSubjectStep : ReactiveObject
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("image")]
        public string Image { get; set; }
        
        [JsonProperty("overviewImage")]
        public string OverviewImage { get; set; }
        
        [JsonProperty("iconData")]
        public IconData IconData { get; set; }
        
        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("status")]
        public PreventionSubjectStepStatus Status { get; set; }

        [JsonProperty("allowedActions")]
        public List<PreventionSubjectAction> AllowedActions { get; set; }
    }
}
