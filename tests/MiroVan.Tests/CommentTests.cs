/*
 * Exercises the comment services and the parents' comment page against the in-process server,
 * reading every list back through the paging strategies. The first test is one sequence on shared
 * server data: it lists the three comment kinds, replies and deletes a reply, deletes a comment,
 * writes single and batch comments, then comments as the student and reads that comment back as
 * the teacher. Later counts depend on the earlier steps. The second test drives a
 * ParentsToMeCommentViewModel row's commands, answering the reply popup from a Messenger handler,
 * and reads comment c6 back after each step.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.IServices.Comment;
using MiroVan.IServices.Course;
using MiroVan.Model.CommentManager;
using MiroVan.Services.PagingStrategy;
using MiroVan.ViewModel.CommentManager;
using MiroVan.ViewModel.UserControl;
using Xunit;
using static MiroVan.Tests.ApiHost;

namespace MiroVan.Tests
{
    public class CommentTests
    {
        [Fact]
        public async Task CommentListsRepliesDeletionsAndNewComments()
        {
            await LogIn(Teacher, TeacherPassword);
            var comments = Resolve<ICommentService>();
            var courses = Resolve<ICourseService>();
            var fromStudents = await Page<StudentToMeCommentModel>(new StudentToMeCommentPaging(), 1, 10);
            // The server lists c2 before c1; the index 0 checks below rely on this order.
            Assert.Equal(new[] { "c2", "c1" }, fromStudents.Select(c => c.Id));
            Assert.Equal("小刚", fromStudents[0].UserName);
            Assert.True(fromStudents[0].IsCanReply);
            Assert.Equal(new[] { "c6", "c3" }, (await Page<StudentToMeCommentModel>(new ParentsToMeCommentPaging(), 1, 10)).Select(c => c.Id));
            Assert.Equal(new[] { "c5", "c4" }, (await Page<MeToStudentCommentModel>(new MeToStudentCommentPaging(), 1, 10)).Select(c => c.Id));

            // Replying to c2 and deleting c1's reply swap their states: c2 now has a reply and
            // IsCanReply is false, while c1's reply is empty and it can be answered again.
            Assert.True((await comments.ReplyComment("c2", "谢谢你的反馈")).Success);
            Assert.True((await comments.DeleteReplyComment("c1")).Success);
            fromStudents = await Page<StudentToMeCommentModel>(new StudentToMeCommentPaging(), 1, 10);
            Assert.Equal(new[] { "谢谢你的反馈", "" }, fromStudents.Select(c => c.ReplyContent));
            Assert.Equal(new[] { false, true }, fromStudents.Select(c => c.IsCanReply));
            // Deleting c3 leaves only c6 in the parents' list.
            Assert.True((await comments.DeleteComment("c3")).Success);
            Assert.Equal(new[] { "c6" }, (await Page<StudentToMeCommentModel>(new ParentsToMeCommentPaging(), 1, 10)).Select(c => c.Id));

            // One single comment for s3 and a batch for s1 and s3 add three to the existing c5 and
            // c4, making five. The batch that names s2 is refused and adds nothing, so only two
            // comments carry the batch text.
            Assert.True((await courses.CommentStudent("k2", "s3", "进步明显")).Success);
            Assert.True((await comments.MutilCommentStudent("k3", "下周实验考核", new List<string> { "s1", "s3" })).Success);
            Assert.False((await comments.MutilCommentStudent("k3", "下周实验考核", new List<string> { "s2" })).Success);
            var mine = await Page<MeToStudentCommentModel>(new MeToStudentCommentPaging(), 1, 10);
            Assert.Equal(5, mine.Count);
            Assert.Equal(2, mine.Count(c => c.CommentContent == "下周实验考核"));

            // Each LogIn replaces the session, so this comment is written as the student and then
            // read as the teacher after logging in again.
            await LogIn(Student, StudentPassword);
            Assert.True((await courses.StudentCommentTeacher("k3", "实验课很好", 5)).Success);
            await LogIn(Teacher, TeacherPassword);
            // First is taken as the newest comment, so this relies on the list putting the most
            // recent one at the top.
            var newest = (await Page<StudentToMeCommentModel>(new StudentToMeCommentPaging(), 1, 10)).First();
            Assert.Equal("实验课很好", newest.CommentContent);
            Assert.Equal(5, newest.CommentStar);
        }

        [Fact]
        public async Task AParentsCommentIsRepliedToItsReplyViewedAndDeletedOnThePlatform()
        {
            await LogIn(Teacher, TeacherPassword);
            var page = new ParentsToMeCommentViewModel();
            await page.InitData(10);
            var row = page.StudentToMeCommentPanelViewModels.Single(p => p.StudentToMeCommentModel.Id == "c6");
            Assert.True(row.StudentToMeCommentModel.IsCanReply);
            // The page's reply popup: the teacher types the text and commits it.
            var popup = new object();
            // This handler plays the reply popup: it fills in the ReplyCommentViewModel sent on
            // TokenReplyCommentContent and commits it.
            Messenger.Default.Register<MessengerTransmissionModel>(popup, ConfigurationHelper.TokenReplyCommentContent, m =>
            {
                var reply = (ReplyCommentViewModel)m.TransmissionData;
                reply.ReplyContent = "谢谢家长的支持";
                reply.CommitCommand.Execute(null);
            });
            // The reply ends with a message on RefreshListToken. Waiting for it makes sure the
            // reply is saved before c6 is read back.
            await After(ConfigurationHelper.RefreshListToken, () => row.ReplyCommand.Execute(null));
            // Removed now so that later steps do not reply again.
            Messenger.Default.Unregister(popup);
            var c6 = (await Page<StudentToMeCommentModel>(new ParentsToMeCommentPaging(), 1, 10)).Single(c => c.Id == "c6");
            Assert.Equal(new object[] { "谢谢家长的支持", false }, new object[] { c6.ReplyContent, c6.IsCanReply });
            // CheckReplyCommand sends a CommentContentPopupViewModel holding the saved reply text.
            var shown = await After(ConfigurationHelper.TokenCheckCommentContent, () => row.CheckReplyCommand.Execute(null));
            Assert.Equal("谢谢家长的支持", ((CommentContentPopupViewModel)shown.TransmissionData).CommentContent);

            // If the row asks for confirmation on TokenDeletePopup, After confirms it. The tooltip
            // then reports the deletion.
            Assert.Equal("删除成功!", (await After(ConfigurationHelper.TokenWaterMarkTooltip, () => row.DeleteReplyCommand.Execute(null))).ShowMessage);
            c6 = (await Page<StudentToMeCommentModel>(new ParentsToMeCommentPaging(), 1, 10)).Single(c => c.Id == "c6");
            // With its reply deleted, c6 has an empty reply and can be answered again.
            Assert.Equal(new object[] { "", true }, new object[] { c6.ReplyContent, c6.IsCanReply });
        }
    }
}
