/*
 * Extension helper that adds a centered gray hint TextBlock to a panel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MiroVan.Teacher.Hepler
{
    /// <summary>
    /// 界面助手类
    /// </summary>
    public static class UIHepler
    {
        /// <summary>
        /// 列表无内容时，在面板中间显示提示文字
        /// </summary>
        /// <param name="panel"></param>
        /// <param name="content"></param>
        public static void SetNoContentToPanel(this Panel panel, string content)
        {
            // Added beside any existing children, not in place of them; centering only takes
            // effect in panels that honor alignment, such as a Grid.
            panel.Children.Add(new TextBlock
            {
                Text = content,
                Foreground = Brushes.Gray,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            });
        }
    }
}
