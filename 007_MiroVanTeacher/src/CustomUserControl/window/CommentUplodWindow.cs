using System.Windows;

namespace MiroVan.Teacher.CustomUserControl.window
{
    /// <summary>
    /// 课后评语、作业、课件上传窗口（课程表页面只持有其引用）
    /// </summary>
    public class CommentUplodWindow : Window
    {
    }
}
