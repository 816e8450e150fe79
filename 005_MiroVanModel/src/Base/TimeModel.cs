/*
 * Holds the server time read from the JSON "timestamp" field through a Unix-time converter, and
 * updates the server-minus-local offset on every assignment.
 */
using Newtonsoft.Json;
using System;
using MiroVan.ServiceModel;

namespace MiroVan.Model.Base
{
    public class TimeModel
    {
        private DateTime _serverCurrentTime;

        [JsonProperty("timestamp")]
        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime ServerCurrentTime
        {
            get { return _serverCurrentTime; }
            set
            {
                _serverCurrentTime = value;

                // Positive when the server is ahead, e.g. server 10:00:05 against local 10:00:00
                // gives a TimeDiff of +5 seconds.
                var time = _serverCurrentTime - DateTime.Now;

                TimeDiff = time;
            }
        }

        /// <summary>
        /// 服务器时间和本地时间之间的差值
        /// </summary>
        public TimeSpan TimeDiff { get; set; }
    }
}
