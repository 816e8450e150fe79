/*
 * Stroke size and brush for an annotation tool; the parameterless constructor gives size 1, and
 * every instance starts with a red brush.
 */
using System.Windows.Media;

namespace MiroVan.Teacher.CustomUserControl.window
{
    /// <summary>
    /// 画笔工具：笔画大小与颜色
    /// </summary>
    public class ToolKit
    {
        public ToolKit() : this(1)
        {
        }

        public ToolKit(int size)
        {
            Size = size;
            Brush = Brushes.Red;
        }

        public int Size { get; set; }

        public Brush Brush { get; set; }
    }
}
