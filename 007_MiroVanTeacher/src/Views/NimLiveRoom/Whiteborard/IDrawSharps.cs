/*
 * The whiteboard's drawing tools and the operations they put on the wire. OperatorType and the
 * SocketAction markers travel as numbers in the stroke protocol ("tool,operator:..."), so
 * SocketAction's markers are the numbers of the tool types that receivers parse them as.
 */
using System.Windows;
using System.Windows.Media;
using MiroVan.CommonHelper;

namespace MiroVan.Teacher.Views.NimLiveRoom.Whiteborard
{
    /// <summary>
    /// 画图工具
    /// </summary>
    public interface IDrawSharps
    {
        PaintObject StartPoint(Point point);
        PaintObject Drawing(Point point);
        PaintObject EndPoint(Point point);
        void SetBrush(Brush brush);
        void SetThickness(double thickness);
    }

    /// <summary>
    /// 批注操作类型
    /// </summary>
    public enum OperatorType
    {
        DrawStart = 0,
        DrawMove = 1,
        DrawEnd = 2,
        Create = 3,
        Delete = 4,
        ContentChanged = 5,
        Wheel = 6,
        Flip = 7,
        Pointer = 8,
        PointerEnd = 9
    }

    /// <summary>
    /// 全屏批注的开始、结束标记
    /// </summary>
    public static class SocketAction
    {
        public const int StartFullScreeDraw = (int)ScreenBurshType.StartAsyncUserData;
        public const int EndFullScreeDraw = (int)ScreenBurshType.AsyncMyDataCompleted;
    }
}
