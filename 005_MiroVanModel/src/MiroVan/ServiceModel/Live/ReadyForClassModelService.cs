/*
 * Server-side room information read before class: channel, room and push url, the scheduled start
 * and the server's current time, minute counts and the live mode.
 */
using System;
using MiroVan.CommonHelper;
using Newtonsoft.Json;

namespace MiroVan.ServiceModel.Live
{
    /// <summary>
    /// 上课前的房间信息(服务端)
    /// </summary>
    public class ReadyForClassModelService
    {
        public string channel { get; set; }

        public string roomId { get; set; }

        public string pushUrl { get; set; }

        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime startTime { get; set; }

        /// <summary>
        /// Converted to local time like startTime, so the two can be compared or subtracted
        /// directly.
        /// </summary>
        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime nowTime { get; set; }

        public int totalMinute { get; set; }

        public int perMinute { get; set; }

        public int courseNum { get; set; }

        public int delayMinute { get; set; }

        public int allowJoinCount { get; set; }

        public int courseTimeIndex { get; set; }

        /// <summary>
        /// 最长等待时间(分钟)
        /// </summary>
        public int waitMaxMinute { get; set; }

        public LiveMode liveMode { get; set; }
    }
}
