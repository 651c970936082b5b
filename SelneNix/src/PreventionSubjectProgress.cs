/*
 * Progress data for one prevention subject, as the API returns it and the client caches it: a
 * progress value, an average progress, an average count of finished steps, and the subject's
 * steps.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace SelneNix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PreventionSubjectProgress
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("progress")]
        public double Progress { get; set; }

        [JsonProperty("averageProgress")]
        public double AverageProgress { get; set; }

        [JsonProperty("averageStepsFinished")]
        public int AverageStepsFinished { get; set; }

        [JsonProperty("steps")]
        public List<PreventionSubjectStep> Steps { get; set; }
    }
}
