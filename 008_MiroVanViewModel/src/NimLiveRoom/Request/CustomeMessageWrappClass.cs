/*
 * Wraps a message for JSON as a "type" tag plus a "data" string payload.
 */
using Newtonsoft.Json;
using System;

namespace MiroVan.ViewModel.NimLiveRoom.Request
{
    public class CustomeMessageWrappClass
    {
        [JsonProperty("type")]
        public WrapperMessageType Type { get; set; }
        [JsonProperty("data")]
        public string Data { get; set; }
    }
}
