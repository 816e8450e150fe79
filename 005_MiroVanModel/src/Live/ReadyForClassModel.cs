#region

using System;
using MiroVan.CommonHelper;

#endregion

namespace MiroVan.Model.Live
{
    /// <summary>
    ///     课堂诊室实体模型
    /// </summary>
    public class ReadyForClassModel
    {
        /// <summary>
        ///     频道名称
        /// </summary>
        public string ChannlName { get; set; }
        /// <summary>
        ///     诊室ID
        /// </summary>
        public string RoomId { get; set; }
        /// <summary>
        ///     允许加入的间隔时间（分钟）
        /// </summary>
        public int AllowJoinCount { get; set; }
        /// <summary>
        ///     课程开始时间
        /// </summary>
        public DateTime StartTime { get; set; }
        /// <summary>
        /// 服务器当前时间
        /// </summary>
        public DateTime ServiceCurrentTime { get; set; }
        /// <summary>
        /// 诊室需要开启的时间（秒数）
        /// </summary>
        public long DiffSeconds { get; set; }
        /// <summary>
        ///     课程总时长（分钟）
        /// </summary>
        public int ClassTotalTime { get; set; }
        /// <summary>
        ///     课前准备时间(分钟）
        /// </summary>
        public int PreClassTime { get; set; }
        /// <summary>
        ///     课程总次数
        /// </summary>
        public int TotalClassCount { get; set; }
        /// <summary>
        /// 休息时间(分)
        /// </summary>
        public int RestTime { get; set; }
        /// <summary>
        /// 完全退出组件教室的延迟时间
        /// </summary>
        public int DelayMinute { get; set; }
        /// <summary>
        /// 直播模式
        /// </summary>
        public LiveMode LiveMode { get; set; }
        /// <summary>
        /// 课时 
        /// </summary>
        public int CourseTimeIndex { get; set; }
       /// <summary>
       /// 等待时间，用于非正式直播
       /// </summary>
        public int WaitMaxMinute { get; set; }

        public string PushRtmpUrl { get; set; }
    }
}
