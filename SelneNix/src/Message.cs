using Newtonsoft.Json;

namespace SelneNix
{
    /// <summary>
    /// One message of the conversation as the messages endpoint returns it.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Message
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("type")]
        public MessageType Type { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("questionType")]
        public QuestionType QuestionType { get; set; }

        [JsonProperty("inputFormat")]
        public InputFormat InputFormat { get; set; }
    }
}
