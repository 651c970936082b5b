/*
 * Pairs a notification identifier with a payload of any type, under the keys "identifier" and
 * "data".
 */
using Newtonsoft.Json;

namespace SelneNix 
{
    public class NotificationUserData<TData>
    {
        [JsonProperty("identifier")]
        public NotificationUserDataIdentifier Identifier { get; set; }

        [JsonProperty("data")]
        public TData Data { get; set; }
    }
}
