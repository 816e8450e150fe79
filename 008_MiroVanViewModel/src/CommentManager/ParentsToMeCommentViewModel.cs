using MiroVan.Services.PagingStrategy;

namespace MiroVan.ViewModel.CommentManager
{
    /// <summary>
    /// 家长评论：分页（targetType 2）、回复和删除回复都与学员评论相同
    /// </summary>
    public class ParentsToMeCommentViewModel : StudentToMeCommentViewModel
    {
        public ParentsToMeCommentViewModel() : base(new ParentsToMeCommentPaging())
        {
        }
    }
}
