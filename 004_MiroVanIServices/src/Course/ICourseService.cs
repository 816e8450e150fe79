using System.Collections.Generic;
using System.Threading.Tasks;
using MiroVan.CommonHelper;
using MiroVan.Model;
using MiroVan.Model.Course;
using MiroVan.Model.Student;
using MiroVan.Model.User;

namespace MiroVan.IServices.Course
{
    /// <summary>
    /// 课程逻辑处理类
    /// </summary>
    public interface ICourseService
    {
        /// <summary>
        /// 获取课程学生
        /// </summary>
        /// <param name="courseId"></param>
        /// <returns></returns>
        Task<BllResponseDataModel<List<StudentPanelItem>>> GetStudentByCourseId(string courseId);

        /// <summary>
        /// 评论学生
        /// </summary>
        /// <param name="courseId">课程ID</param>
        /// <param name="studentId">学生ID</param>
        /// <param name="content">评论内容</param>
        /// <returns></returns>
        Task<BllResponseDataModel<object>> CommentStudent(string courseId, string studentId, string content);

        /// <summary>
        /// 删除课件，支持批量删除
        /// </summary>
        /// <param name="ids">课件ID，</param>
        /// <returns></returns>
        Task<BllResponseDataModel<object>> DeleteCourseWareById(string ids);
        
        /// <summary>
        /// 上传课件
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="takeClassLogId"></param>
        /// <param name="title"></param>
        /// <param name="uploadFileUrl"></param>
        /// <param name="courseTimeIndex"></param>
        /// <returns></returns>
        Task<BllResponseDataModel<object>> UploadCourseWare(string courseId, string takeClassLogId, string title, string uploadFileUrl, int courseTimeIndex);

        /// <summary>
        /// 上传课件批量
        /// </summary>
        /// <param name="courseWareInfo"></param>
        /// <returns></returns>
        Task<BllResponseDataModel<object>> UploadCourseWareBatch(string courseWareInfo);

        /// <summary>
        /// 上传作业
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="takeClassLogId"></param>
        /// <param name="title"></param>
        /// <param name="detail"></param>
        /// <param name="uploadFileUrl"></param>
        /// <param name="courseTimeIndex"></param>
        /// <returns></returns>
        Task<BllResponseDataModel<object>> UploadHomeWork(string courseId, string takeClassLogId, string title, string detail, string uploadFileUrl, int courseTimeIndex);

        /// <summary>
        /// 删除课件，支持批量
        /// </summary>
        /// <param name="courseWareIdList"></param>
        /// <returns></returns>
        Task<BllResponseDataModel<object>> DeleteCourseWare(List<string> courseWareIdList);

        /// <summary>
        /// 删除作业，支持批量
        /// </summary>
        /// <param name="homeWorkIdList"></param>
        /// <returns></returns>
        Task<BllResponseDataModel<object>> DeleteHomeWork(List<string> homeWorkIdList);

        /// <summary>
        /// 课程明细项列表
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        Task<BllResponseDataModel<List<CourseItem>>> GetCourseIteList(string courseId, CourseStatus status);

        Task<BllResponseDataModel<object>> StudentCommentTeacher(string courseId,string content,int satisfyDegree);
    }
}
