using Newtonsoft.Json;

namespace SelneNix
{
    /// <summary>
    /// Icon of a subject or step: an image URL on a coloured circle ("#RRGGBB").
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class IconData
    {
        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("backgroundColor")]
        public string BackgroundColor { get; set; }
    }
}
