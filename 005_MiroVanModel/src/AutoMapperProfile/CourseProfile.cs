/*
 * Registers AutoMapper maps that turn service-side course, student, courseware, homework and
 * course-session records into client models. Most members are copied field to field. Private
 * helpers derive the rest: status codes become CourseState values, dates become "HH:mm" or "MM.dd"
 * ranges, prices are rounded to one decimal, signatures are shortened, and allowJoinCount becomes
 * a class-size label. The homework map turns studentUpload into StudentHomeWorkUploadModels
 * through the upload map also registered here. The helpers are instance methods used inside map
 * expressions, so each call goes through this profile instance when a map runs. GetPersonalPrice
 * builds a per-head price line: price 100 with discount 0.9 gives "￥90.0/1人 | ￥72.0/2人 |
 * ￥63.0/3人".
 */
using AutoMapper;
using System;
using MiroVan.Model.Course;
using MiroVan.ServiceModel.Course;
using MiroVan.CommonHelper;

namespace MiroVan.Model.AutoMapperProfile
{
    /// <summary>
    /// 课程AutoMapper转换规则
    /// </summary>
    public class CourseProfile : Profile
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public CourseProfile()
        {
            //服务端对应下来的课程数据，转为客户端需要的课程数据
            this.CreateMap<CourseListItemService, CourseListItem>()
                .ForMember(entity => entity.ClickCommand, src =>
                {
                    // ClickCommand has no source field, so the mapper is told not to set it and it
                    // keeps whatever the destination object already holds.
                    src.Ignore();
                })
                .ForMember(entity => entity.Id, opt => opt.MapFrom(src => src.id))
                .ForMember(entity => entity.CourseCoverImage, opt => opt.MapFrom(src => src.backgroundImage))
                .ForMember(entity => entity.CourseGrade, opt => opt.MapFrom(src => src.gradeName))
                .ForMember(entity => entity.CourseName, opt => opt.MapFrom(src => src.subjectName))
                .ForMember(entity => entity.CourseState, opt => opt.MapFrom(src => ChangeToState(src.status)))
                .ForMember(entity => entity.CourseTimeSpan, opt => opt.MapFrom(src => GetCourseTimeSpan(src.startDate, src.endDate)))
                .ForMember(entity => entity.CourseTitle, opt => opt.MapFrom(src => src.title))
                .ForMember(entity => entity.StartDate, opt => opt.MapFrom(src => Utils.GetDateString(src.startDate, "MM.dd")))
                .ForMember(entity => entity.EndDate, opt => opt.MapFrom(src => Utils.GetDateString(src.endDate, "MM.dd")))
                .ForMember(entity => entity.SignNumber, opt => opt.MapFrom(src => src.studentCount))
                .ForMember(entity => entity.NextCouseTime, opt => opt.MapFrom(src => src.startDate));

            //服务端对应下来的课程详情数据，转为客户端的课程数据
            this.CreateMap<CourseListItemService, CourseDetail>()
                .ForMember(entity => entity.Id, opt => opt.MapFrom(src => src.id))
                .ForMember(entity => entity.GradeName, opt => opt.MapFrom(src => src.gradeName))
                .ForMember(entity => entity.SubjectName, opt => opt.MapFrom(src => src.subjectName))
                .ForMember(entity => entity.OriginalPrice, opt => opt.MapFrom(src => ConvertToOneDecimal(src.price, 0)))
                .ForMember(entity => entity.Price, opt => opt.MapFrom(src => ConvertToOneDecimal(src.price * (src.discount ?? 1), 0)))
                .ForMember(entity => entity.CourseDate, opt => opt.MapFrom(src => GetCcourseDate(src.startDate, src.endDate)))
                .ForMember(entity => entity.CourseTimeSpan, opt => opt.MapFrom(src => GetCourseTimeSpan(src.startDate, src.endDate)))
                .ForMember(entity => entity.TotalClassTimeCount, opt => opt.MapFrom(src => src.totalNum))
                .ForMember(entity => entity.Detail, opt => opt.MapFrom(src => string.IsNullOrEmpty(src.detail) ? @"暂无课程简介" : src.detail))
                .ForMember(entity=>entity.PersonalPrice,opt=>opt.MapFrom(src=>GetPersonalPrice(src.price??0,src.discount??1)))
                .ForMember(entity => entity.CourseType, opt => opt.MapFrom(src => GetCourseType(src.allowJoinCount)));

            //学生列表数据echo
            this.CreateMap<CourseStudentItemService, Student.StudentPanelItem>()
                .ForMember(entity => entity.Id, opt => opt.MapFrom(src => src.id))
                .ForMember(entity => entity.CanComment, opt => opt.MapFrom(src => true))
                .ForMember(entity => entity.Avater, opt => opt.MapFrom(src => src.avatar))
                .ForMember(entity => entity.PersonalSign, opt => opt.MapFrom(src => string.IsNullOrEmpty(src.personalSignature) ? "该学生未设置签名" : src.personalSignature))
                .ForMember(entity => entity.ShortPersonSign, opt => opt.MapFrom(src => DealSign(src.personalSignature)))
                .ForMember(entity => entity.UserName, opt => opt.MapFrom(src => src.nickName));

            //课程课件数据回显
            this.CreateMap<CouseWareItemService, CourseWareModel>()
                .ForMember(entity => entity.Id, opt => opt.MapFrom(src => src.id))
                .ForMember(entity => entity.CourseWare, opt => opt.MapFrom(src => src.title))
                .ForMember(entity => entity.UploadDate, opt => opt.MapFrom(src => Utils.GetDateString(src.createTime, "yyyy-MM-dd")))
                .ForMember(entity => entity.UploadUserName, opt => opt.MapFrom(src => string.Empty))
                .ForMember(entity => entity.FileUrl, opt => opt.MapFrom(src => src.url))
                .ForMember(entity => entity.ShortCourseWareName, opt => opt.MapFrom(src => Utils.StringCutting(src.title, 8, 7, @"...")));

            //学生上传作业数据回显
            this.CreateMap<StudentUploadHomeWorkItemService, StudentHomeWorkUploadModel>()
                .ForMember(entity => entity.Id, opt => opt.MapFrom(src => src.id))
                .ForMember(entity => entity.Avatar, opt => opt.MapFrom(src => src.avatar))
                .ForMember(entity => entity.CreateTime, opt => opt.MapFrom(src => Utils.GetDateString(src.createTime, "yyyy-MM-dd HH:mm")))
                .ForMember(entity => entity.FileUrl, opt => opt.MapFrom(src => src.fileUrl))
                .ForMember(entity => entity.ModifyTime, opt => opt.MapFrom(src => Utils.GetDateString(src.modifyTime, "yyyy-MM-dd HH:mm")))
                .ForMember(entity => entity.ParentId, opt => opt.MapFrom(src => src.parentId))
                .ForMember(entity => entity.StudentId, opt => opt.MapFrom(src => src.studentId))
                .ForMember(entity => entity.StudentName, opt => opt.MapFrom(src => src.studentName))
                .ForMember(entity => entity.WorkInfoId, opt => opt.MapFrom(src => src.workInfoId))
                .ForMember(entity => entity.DownLoadCommand, src => src.Ignore())
                .ForMember(entity=>entity.DownLoadHomeWorkAction,opt=>opt.Ignore());


            //班级作业数据回显
            this.CreateMap<HomeWorkItemService, HomeWorkModel>()
                .ForMember(entity => entity.Id, opt => opt.MapFrom(src => src.id))
                .ForMember(entity => entity.HomeWorkName, opt => opt.MapFrom(src => src.title))
                .ForMember(entity => entity.UploadDate, opt => opt.MapFrom(src => Utils.GetDateString(src.modifyTime, "yyyy-MM-dd")))
                .ForMember(entity => entity.UploadUserName, opt => opt.MapFrom(src => src.teacherName))
                .ForMember(entity => entity.UploadFileUrl, opt => opt.MapFrom(src => src.uploadFileUrl))
                .ForMember(entity => entity.StudentHomeWorkUploadModels, opt => opt.MapFrom(src => src.studentUpload))//学生上传对应下来的作业路劲
                .ForMember(entity => entity.Description, opt => opt.MapFrom(src => src.detail))
                .ForMember(entity => entity.ShortHomeWorkName, opt => opt.MapFrom(src => Utils.StringCutting(src.title, 8, 7, @"...")));

            // Straight copies, except that a null courseTimeIndex becomes 1, so every mapped
            // CourseItem has an index.
            this.CreateMap<CourseItemService, CourseItem>()
                .ForMember(entity => entity.ClassTime, opt => opt.MapFrom(src => src.classTime))
                .ForMember(entity => entity.CourseDetail, opt => opt.MapFrom(src => src.courseDetail))
                .ForMember(entity => entity.CourseId, opt => opt.MapFrom(src => src.courseId))
                .ForMember(entity => entity.CourseTimeIndex, opt => opt.MapFrom(src => src.courseTimeIndex ?? 1))
                .ForMember(entity => entity.CreateTime, opt => opt.MapFrom(src => src.createTime))
                .ForMember(entity => entity.EndTime, opt => opt.MapFrom(src => src.endTime))
                .ForMember(entity => entity.Id, opt => opt.MapFrom(src => src.id))
                .ForMember(entity => entity.ModifyTime, opt => opt.MapFrom(src => src.modifyTime));
        }


        #region 私有方法
        /// <summary>
        /// 转换状态
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        private CourseState ChangeToState(string status)
        {
            // The service sends status as a string code, so the match is on exact text: "1"
            // matches but " 1" or "01" does not.
            switch (status)
            {
                // Code "1" is a course that has not started yet.
                case "1": return CourseState.NOTSTARTED;
                // Code "2" is a course in progress.
                case "2": return CourseState.DOING;
                // Code "3" is a finished course.
                case "3": return CourseState.ENDED;
                // A null status also lands here, because a switch on a null string matches no case
                // label.
                default:
                    // Any other code maps to UNKNOWN instead of throwing, so new server codes
                    // still map.
                    return CourseState.UNKNOWN;
            }
        }
        /// <summary>
        /// 根据时间获得班级上课时间段
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        private string GetCourseTimeSpan(DateTime startDate, DateTime endDate)
        {
            // Only the time of day is kept and the dates are dropped. For example, a start of
            // 09:00 and an end of 10:30 give "09:00-10:30", even if the two days differ. The
            // result uses a 24-hour clock.
            return startDate.ToString("HH:mm") + "-" + endDate.ToString("HH:mm");
        }
        /// <summary>
        /// 根据开始时间结束时间返回班级开课时间段
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        private string GetCcourseDate(DateTime startDate, DateTime endDate)
        {
            // Only month and day are kept, so 1 March to 30 June gives "03.01-06.30" and the year
            // is not shown.
            return startDate.ToString("MM.dd") + "-" + endDate.ToString("MM.dd");
        }

        /// <summary>
        /// 获得不同规模班级的价格
        /// </summary>
        /// <param name="orignalPrice"></param>
        /// <param name="disCount"></param>
        /// <returns></returns>
        private string GetPersonalPrice(decimal orignalPrice, decimal disCount)
        {
            ///1V1价格                     原价*折扣      0.8           0.7
            return string.Format(@"￥{0:0.0}/1人 | ￥{1:0.0}/2人 | ￥{2:0.0}/3人"
                ,orignalPrice*disCount
                ,orignalPrice*disCount*Convert.ToDecimal(0.8)
                ,orignalPrice*disCount*Convert.ToDecimal(0.7));
        }
        /// <summary>
        /// 将可空数值转为1位保留
        /// </summary>
        /// <param name="dec"></param>
        /// <param name="ifNullValue"></param>
        /// <returns></returns>
        private decimal  ConvertToOneDecimal(Decimal? dec, decimal ifNullValue)
        {
            // A null amount means the server sent no price, or the price times discount was null
            // because the price was missing.
            if (dec == null)
            {
                // The callers pass 0 here, so a missing price shows as 0.
                return ifNullValue;
            }
            // Rounds by formatting to one decimal place and parsing the text back. For example,
            // 199.95 × 0.8 = 159.96, which becomes "160.0" and then 160.0. The current culture is
            // used for both the formatting and the parsing, so the decimal separator matches on
            // both sides.
            return Convert.ToDecimal(((decimal)dec).ToString("0.0"));

        }

        /// <summary>
        /// 个性签名处理，统一处理需求
        /// 以前的签名有些需求还是1行，统一支持两行
        /// </summary>
        /// <param name="sign"></param>
        /// <returns></returns>
        private string DealSign(string sign)
        {
            // Both null and empty signatures go to the placeholder. The placeholder text is the
            // same one PersonalSign uses, so the two fields agree when no signature is set.
            if (!string.IsNullOrEmpty(sign))
            {
                // A signature that is set is shortened by Utils.StringCutting with an "..." suffix
                // for the compact display field.
                return Utils.StringCutting(sign, 25, 24, @"...");
            }
            // A missing signature is shown as the placeholder text.
            return @"该学生未设置签名";
        }

        /// <summary>
        /// Picks a class-size label from how many students may join. Each branch tests an upper
        /// bound in rising order, so the first bound the count fits decides the label.
        /// </summary>
        private string GetCourseType(int allowJoinCount)
        {
            // Zero or a negative count gives the unknown label.
            if (allowJoinCount <= 0)
            {
                // Returns the label for an unknown class size.
                return "未知";
            }
            else if (allowJoinCount <= 1)
            {
                // A count of exactly 1 is one-to-one.
                return "1V1";
            }
            else if (allowJoinCount <= 2)
            {
                // A count of 2 is one teacher to two students.
                return "1V2";
            }
            else if (allowJoinCount <= 3)
            {
                // A count of 3 is one teacher to three students.
                return "1V3";
            }
            else
            {
                // Any count of 4 or more is labelled a large class, so a count of 4 and a count of
                // 40 get the same label.
                return "大班";
            }
        }
        #endregion
    }
}
