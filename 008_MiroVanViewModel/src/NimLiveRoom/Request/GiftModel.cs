/*
 * Gift details mapped for JSON to camel-case keys: url, content and the sender's name and avatar.
 */
using Newtonsoft.Json;

namespace MiroVan.ViewModel.NimLiveRoom.Request
{
   public class GiftModel
    {
        [JsonProperty("url")]
        public string Url { get; set; }
        [JsonProperty("content")]
        public string Content { get; set; }
        [JsonProperty("userName")]
        public string UserName { get; set; }
        /// <summary>
        /// The JSON key keeps this exact spelling, so renaming it changes the serialized field
        /// name.
        /// </summary>
        [JsonProperty("userAvater")]
        public string UserAvater { get; set; }
    }
}
