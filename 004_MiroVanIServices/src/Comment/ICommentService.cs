using System.Collections.Generic;
using System.Threading.Tasks;
using MiroVan.Model;

namespace MiroVan.IServices.Comment
{
    /// <summary>
    /// 评论逻辑处理类
    /// </summary>
    public interface ICommentService
    {
        /// <summary>
        /// 回复评论
        /// </summary>
        /// <returns></returns>
        Task<BllResponseDataModel<object>> ReplyComment(string commentId, string content);

        /// <summary>
        /// 删除回复
        /// </summary>
        /// <param name="commentId"></param>
        /// <returns></returns>
        Task<BllResponseDataModel<object>> DeleteReplyComment(string commentId);

        /// <summary>
        /// 删除评论
        /// </summary>
        /// <param name="commentId"></param>
        /// <returns></returns>
        Task<BllResponseDataModel<object>> DeleteComment(string commentId);

        /// <summary>
        /// 多人批量评论
        /// </summary>
        /// <returns></returns>
        Task<BllResponseDataModel<object>> MutilCommentStudent(string courseId, string content, List<string> studentIdList);
    }
}
