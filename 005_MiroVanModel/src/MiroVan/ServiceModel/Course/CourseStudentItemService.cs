/*
 * Server-side student of a class: id, avatar, nickname and personal signature, all plain strings.
 */
namespace MiroVan.ServiceModel.Course
{
    /// <summary>
    /// 班级学生(服务端)
    /// </summary>
    public class CourseStudentItemService
    {
        public string id { get; set; }

        public string avatar { get; set; }

        public string nickName { get; set; }

        public string personalSignature { get; set; }
    }
}
