/*
 * Maps the snake_case JSON keys to the subject, step and tool ids of a prevention item.
 */
using Newtonsoft.Json;

namespace SelneNix
{
    public class PreventionData
    {
        [JsonProperty("prevention_subject_id")]
        public int PreventionSubjectId { get; set; }

        [JsonProperty("prevention_subject_step_id")]
        public int PreventionSubjectStepId { get; set; }

        /// <summary>
        /// Not nullable, so an absent key leaves 0.
        /// </summary>
        [JsonProperty("prevention_tool_id")]
        public int PreventionToolId { get; set; }
    }
}
