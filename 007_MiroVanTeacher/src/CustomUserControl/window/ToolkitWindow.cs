using System.Windows;

namespace MiroVan.Teacher.CustomUserControl.window
{
    /// <summary>
    /// 屏幕共享时显示的工具窗口（由直播间视图模型显示、隐藏、关闭）
    /// </summary>
    public class ToolkitWindow : Window
    {
    }
}
