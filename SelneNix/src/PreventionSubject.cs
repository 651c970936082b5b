/*
 * Opt-in serialization limits JSON to these four members. The "icon" string and the "iconData"
 * object are separate keys.
 */
using Newtonsoft.Json;

namespace SelneNix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PreventionSubject
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("icon")]
        public string Icon { get; set; }

        [JsonProperty("iconData")]
        public IconData IconData { get; set; }
    }
}
