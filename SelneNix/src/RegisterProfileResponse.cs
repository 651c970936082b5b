/*
 * Registration reply. The client uses only Token, which becomes the bearer header, while tokenType
 * and expires are just deserialised.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using ReactiveUI;

namespace SelneNix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class RegisterProfileResponse
    {
        [JsonProperty("token")]
        public string Token { get; set;}

        [JsonProperty("tokenType")]
        public string TokenType { get; set;}
        
        [JsonProperty("expires")]
        public int Expires { get; set;}
    }
}
