/*
 * Sends comment-related requests to the remote API: replying to a comment, deleting a reply,
 * deleting a comment and posting one comment to several students of a course. Each method packs
 * its arguments into string key/value pairs. It then awaits BllWarpper.Wrapper with an endpoint
 * path constant and a null callback, and returns the wrapper's response directly. The class keeps
 * no state between calls, so the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MiroVan.IServices.Comment;
using MiroVan.Model;
using MiroVan.Services.BllWrapper;

namespace MiroVan.Services.Comment
{
    /// <summary>
    /// 点评服务（课程点评，学员点评）
    /// </summary>
    public class CommentService : ICommentService
    {
        /// <summary>
        /// 回复点评Url
        /// </summary>
        private const string CommentReplyApiUrl = "/api/v1.0/comment/reply";

        /// <summary>
        /// 删除回复Url
        /// </summary>
        private const string DeleteCommentReplyUrl = "/api/v1.0/comment/replyDelete";

        /// <summary>
        /// 删除点评Url
        /// </summary>
        private const string DeleteCommentApiUrl = "/api/v1.0/comment/delete";


        /// <summary>
        /// 批量给学员点评接口
        /// </summary>
        private const string MultiCommentStudentApiUrl = "/api/v1.0/comment/teacher/publishBatch";

        public async Task<BllResponseDataModel<object>> ReplyComment(string commentId, string content)
        {
            KeyValuePair<string, string>[] pairs =
            {
                new KeyValuePair<string, string>("commentId", commentId),
                new KeyValuePair<string, string>("content", content)
            };
            var result = await BllWarpper.Wrapper<object, object>(null, CommentReplyApiUrl, pairs);
            return result;
        }

        public async Task<BllResponseDataModel<object>> DeleteReplyComment(string commentId)
        {
            KeyValuePair<string, string>[] pairs =
            {
                new KeyValuePair<string, string>("commentId", commentId)
            };
            var result = await BllWarpper.Wrapper<object, object>(null, DeleteCommentReplyUrl, pairs);
            return result;
        }

        public async Task<BllResponseDataModel<object>> DeleteComment(string commentId)
        {
            // The id goes under the plural key "commentIds", and the caller's string is sent
            // exactly as given. A string of several ids already joined with commas would therefore
            // reach the endpoint unchanged.
            KeyValuePair<string, string>[] pairs =
            {
                new KeyValuePair<string, string>("commentIds", commentId)
            };
            var result = await BllWarpper.Wrapper<object, object>(null, DeleteCommentApiUrl, pairs);
            return result;
        }


        public async Task<BllResponseDataModel<object>> MutilCommentStudent(string courseId, string content,
            List<string> studentIdList)
        {
            // The student ids are flattened into one comma-separated value, e.g. ["s1","s2","s3"]
            // becomes "s1,s2,s3". An empty list yields an empty string, and a null list throws
            // before the request is built because ToArray is called on it.
            KeyValuePair<string, string>[] pairs =
            {
                new KeyValuePair<string, string>("courseId", courseId),
                new KeyValuePair<string, string>("content",content),
                new KeyValuePair<string, string>("studentIds",string.Join(",",studentIdList.ToArray()))
            };
            var result = await BllWarpper.Wrapper<object, object>(null, MultiCommentStudentApiUrl, pairs);
            return result;
        }
    }
}
