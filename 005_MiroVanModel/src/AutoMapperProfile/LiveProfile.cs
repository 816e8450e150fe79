/*
 * Registers AutoMapper maps that turn service-layer live-class and user payloads into the
 * program's own models. Most members are copied straight across under new names. A few are
 * computed during mapping: a time offset against the current UTC clock, the break length between
 * lessons (via GetRestTime), and a Chinese role title derived from the account type.
 */
using System;
using AutoMapper;
using MiroVan.CommonHelper;
using MiroVan.Model.Live;
using MiroVan.Model.User;
using MiroVan.ServiceModel.Agroa;
using MiroVan.ServiceModel.Live;
using MiroVan.ServiceModel.User;

namespace MiroVan.Model.AutoMapperProfile
{
    /// <summary>
    /// 直播相关类映射
    /// </summary>
    public class LiveProfile: Profile
    {
        public LiveProfile()
        {
            #region    ReadyForClassModel
            // DiffSeconds reads DateTime.UtcNow each time a map runs, so its value depends on when
            // the mapping happens, not when the source was built. RestTime is derived from three
            // source fields rather than copied.
            CreateMap<ReadyForClassModelService, ReadyForClassModel>()
                .ForMember(entity => entity.ChannlName, opt => opt.MapFrom(src => src.channel))
                .ForMember(entity => entity.StartTime, opt => opt.MapFrom(src => src.startTime))
                .ForMember(entity => entity.ServiceCurrentTime, opt => opt.MapFrom(src => src.nowTime))
                .ForMember(entity => entity.DiffSeconds, opt => opt.MapFrom(src => Utils.TickSubstract(src.nowTime, DateTime.UtcNow)))
                .ForMember(entity => entity.ClassTotalTime, opt => opt.MapFrom(src => src.totalMinute))
                .ForMember(entity => entity.PreClassTime, opt => opt.MapFrom(src => src.perMinute))
                .ForMember(entity => entity.TotalClassCount, opt => opt.MapFrom(src => src.courseNum))
                .ForMember(entity => entity.RestTime, opt => opt.MapFrom(src => GetRestTime(src.courseNum, src.perMinute, src.totalMinute)))
                .ForMember(entity => entity.DelayMinute, opt => opt.MapFrom(src => src.delayMinute))
                .ForMember(entity => entity.LiveMode, opt => opt.MapFrom(src => src.liveMode))
                .ForMember(entity => entity.RoomId, opt => opt.MapFrom(src => src.roomId))
                .ForMember(entity => entity.AllowJoinCount, opt => opt.MapFrom(src => src.allowJoinCount))
                .ForMember(entity => entity.CourseTimeIndex, opt => opt.MapFrom(src => src.courseTimeIndex))
                .ForMember(entity => entity.PushRtmpUrl, opt => opt.MapFrom(src => src.pushUrl));
            #endregion

            #region    AgoraUserInfoModel
            // UserTitle is "老师" only for UserAccountType.Teacher. Every other account type,
            // including any added later, gets "学生".
            CreateMap<AgoraUserInfoModelServices, AgoraUserInfoModel>()
                .ForMember(entity=>entity.AgoraUid,opt=>opt.MapFrom(src=>src.agoraUid))
                .ForMember(entity=>entity.UserAvater,opt=>opt.MapFrom(src=>src.avatar))
                .ForMember(entity=>entity.UserName,opt=>opt.MapFrom(src=>src.name))
                .ForMember(entity=>entity.UserId,opt=>opt.MapFrom(src=>src.userId))
                .ForMember(entity=>entity.UserTitle,opt=>opt.MapFrom(src=>src.userType==UserAccountType.Teacher?"老师":"学生"))
                .ForMember(entity=>entity.UserType,opt=>opt.MapFrom(src=>src.userType));
            #endregion

            #region    UserBriefInfo
            // IsUserOnline is ignored, so mapping leaves it at whatever the destination already
            // holds. Marking it ignored also keeps AutoMapper's configuration validation from
            // reporting it as unmapped.
            CreateMap<UserBriefInfoServicel, UserBriefInfo>()
                .ForMember(entity => entity.UserName, opt => opt.MapFrom(src => src.nickName))
                .ForMember(entity => entity.UserAvater, opt => opt.MapFrom(src => src.avatar))
                .ForMember(entity => entity.UserId, opt => opt.MapFrom(src => src.id))
                .ForMember(entity => entity.UserType, opt => opt.MapFrom(src => src.type))
                .ForMember(entity => entity.IsUserOnline, opt => opt.Ignore());
            #endregion

        }

        /// <summary>
        /// 获取课间休息时间
        /// </summary>
        /// <param name="courseNum">总课节数</param>
        /// <param name="perMinute">单节课时间</param>
        /// <param name="totalMinute">一节课总时间</param>
        /// <returns>获取课间休息时间</returns>
        private int GetRestTime(int courseNum,int perMinute,int totalMinute)
        {
            // One lesson or fewer has no breaks. This guard also keeps the divisor below from
            // reaching zero.
            if (courseNum <= 1) return 0;

            // Spreads the time not spent in lessons evenly over the gaps between them. For
            // example, 3 lessons of 40 minutes in 140 total gives (140 - 120) / 2 = 10. Integer
            // division drops remainders, so 141 total also gives 10.
            return (totalMinute - perMinute * courseNum) / (courseNum - 1);
        }
    }
}
