/*
 * Registers two AutoMapper maps that turn the same comment service item into two view models. One
 * takes name and avatar from the from* fields, and the other from the to* fields plus targetName.
 * Both render dates with the "yyyy-MM-dd" pattern and fill the short fields through StringCutting.
 * The maps take effect once AutoMapper loads this profile into a configuration.
 */
using AutoMapper;
using MiroVan.CommonHelper;
using MiroVan.Model.CommentManager;
using MiroVan.ServiceModel.Comment;

namespace MiroVan.Model.AutoMapperProfile
{
    public class CommentProfile : Profile
    {
        public CommentProfile()
        {
            CreateMap<StudentCommentTeacherItemService, StudentToMeCommentModel>()
                .ForMember(entity => entity.Id, opt => { opt.MapFrom(src => src.id); })
                .ForMember(entity => entity.Avater, opt => { opt.MapFrom(src => src.fromAvatar); })
                .ForMember(entity => entity.CommentContent, opt => { opt.MapFrom(src => src.content); })
                .ForMember(entity=>entity.CommentDate,opt=>{ opt.MapFrom(src => src.createTime.GetDateString("yyyy-MM-dd")); })
                .ForMember(entity=>entity.CommentStar,opt=>{ opt.MapFrom(src => src.satisfyDegree); })
                .ForMember(entity=>entity.IsCanReply,opt=>{ opt.MapFrom(src =>string.IsNullOrEmpty(src.replyContent)); })
                .ForMember(entity => entity.ReplyContent, opt => { opt.MapFrom(src => src.replyContent); })
                .ForMember(entity => entity.ReplyDate, opt => { opt.MapFrom(src => src.modifyTime.GetDateString("yyyy-MM-dd")); })
                .ForMember(entity=>entity.ShortContent,opt=>{ opt.MapFrom(src => src.content.StringCutting(15, 12, "...")); })
                .ForMember(entity => entity.ShortReplyContent, opt => { opt.MapFrom(src => src.replyContent.StringCutting(15, 12, "...")); })
                .ForMember(entity => entity.UserName, opt => { opt.MapFrom(src => src.fromName); });

            CreateMap<StudentCommentTeacherItemService, MeToStudentCommentModel>()
                .ForMember(entity => entity.Id, opt => { opt.MapFrom(src => src.id); })
                .ForMember(entity => entity.Avater, opt => { opt.MapFrom(src => src.toAvatar); })
                .ForMember(entity => entity.CommentContent, opt => { opt.MapFrom(src => src.content); })
                .ForMember(entity => entity.CommentDate, opt => { opt.MapFrom(src => src.createTime.GetDateString("yyyy-MM-dd")); })
                .ForMember(entity=>entity.ReplyContent,opt=>{ opt.MapFrom(src => src.replyContent); })
                .ForMember(entity => entity.ReplyDate, opt => { opt.MapFrom(src => src.modifyTime.GetDateString("yyyy-MM-dd")); })
                .ForMember(entity => entity.ShortComment, opt => { opt.MapFrom(src => src.content.StringCutting(15, 12, "...")); })
                .ForMember(entity => entity.ShortReplyContent, opt => { opt.MapFrom(src => src.replyContent.StringCutting(15, 12, "...")); })
                .ForMember(entity => entity.UserName, opt => { opt.MapFrom(src => src.toName); })
                .ForMember(entity=>entity.CourseName,opt=>{ opt.MapFrom(src => src.targetName); })
                .ForMember(entity => entity.ShowContent, opt => { opt.MapFrom(src => ContructShowContent(src.targetName, src.toName)); });
        }

        private string ContructShowContent(string courseName,string userName)
        {
            // courseName fills {0} and userName fills {1}, and string.Format writes a null
            // argument as an empty string.
            return string.Format("我在 \"{0}\" 对 \"{1}\" 的评价", courseName, userName);
        }
    }
}
