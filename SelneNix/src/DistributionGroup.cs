/*
 * Id and name of one App Center distribution group, as BasicReleaseDetails lists them.
 */
using Newtonsoft.Json;

namespace SelneNix
{
    public class DistributionGroup
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
