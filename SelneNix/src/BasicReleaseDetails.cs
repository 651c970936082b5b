using System.Collections.Generic;
using Newtonsoft.Json;

namespace SelneNix
{
    /// <summary>
    /// The fields App Center's recent releases list gives for each release.
    /// </summary>
    public class BasicReleaseDetails
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("short_version")]
        public string ShortVersion { get; set; }

        [JsonProperty("distribution_groups")]
        public List<DistributionGroup> DistributionGroups { get; set; }
    }
}
