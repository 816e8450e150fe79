using Newtonsoft.Json;
using System;
using MiroVan.CommonHelper;
using MiroVan.ServiceModel;
namespace MiroVan.Model.Course
{
    /// <summary>
    /// 课程列表单项服务数据
    /// </summary>
    public class CurriculumListItemService
    {
        /// <summary>
        /// 上课时间
        /// </summary>
        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime? classTime { get; set; }

        /// <summary>
        /// 课程详细信息
        /// </summary>
        public string courseDetail { get; set; }

        /// <summary>
        /// 课程编号
        /// </summary>
        public string courseId { get; set; }

        /// <summary>
        /// 课程第几节课，已上
        /// </summary>
        public string courseTimeIndex { get; set; }

        /// <summary>
        /// 课程创建时间
        /// </summary>
        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime? createTime { get; set; }

        /// <summary>
        /// 删除标记
        /// </summary>
        public string deleteFlag { get; set; }

        /// <summary>
        /// 结课时间
        /// </summary>
        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime? endTime { get; set; }

        /// <summary>
        /// 年级编号
        /// </summary>
        public string gradeId { get; set; }

        /// <summary>
        /// 编号
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime? modifyTime { get; set; }

        /// <summary>
        /// 课程原因
        /// </summary>
        public string reason { get; set; }

        /// <summary>
        /// 老师费用
        /// </summary>
        public string remuneration { get; set; }

        /// <summary>
        /// 当前状态，1未上课，2已上课，3已完成(已评论)，4已取消：5，已过期||已完成(待评论),-1锁定(已上完课未确认)
        /// </summary>
        public string status { get; set; }

        /// <summary>
        /// 学科编号
        /// </summary>
        public string subjectId { get; set; }

        /// <summary>
        /// 教师编号
        /// </summary>
        public string teacherId { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// 年级名称
        /// </summary>
        public string gradeName { get; set; }

        /// <summary>
        /// 学科名称
        /// </summary>
        public string subjectName { get; set; }

        /// <summary>
        /// 业务类型，1：小班课，2：同步课，3：一对一
        /// </summary>
        public TakeClassType type { get; set; }

        /// <summary>
        /// 课程封面
        /// </summary>
        public string thumbnailsImage { get; set; }

        /// <summary>
        /// 试讲类型，0：常规课程 1：申请试讲课，2：处理试讲课
        /// </summary>
        public TrialType? trialType { get; set; }

    }
}
