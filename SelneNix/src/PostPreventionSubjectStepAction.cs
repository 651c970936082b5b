/*
 * Request body for a step action, serialised by Newtonsoft as actionId plus an optional remindAt
 * time. The parameterless constructor lets the serializer build it.
 */
using System;
using Newtonsoft.Json;

namespace SelneNix
{
    public class PostPreventionSubjectStepAction
    {
        [JsonProperty("actionId")]
        public string ActionId { get; set; }

        [JsonProperty("remindAt")]
        public DateTime? RemindAt { get; set; }

        public PostPreventionSubjectStepAction() { }
        public PostPreventionSubjectStepAction(string actionId, DateTime? remindAt = null)
        {
            ActionId = actionId;
            RemindAt = remindAt;
        }
    }
}
