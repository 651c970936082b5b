/*
 * Deserialised prevention tool with an id, title, image, description and url; opt-in serialization
 * means only these five JsonProperty members are read or written.
 */
using Newtonsoft.Json;

namespace SelneNix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PreventionTool
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("image")]
        public string Image { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }
    }
}
