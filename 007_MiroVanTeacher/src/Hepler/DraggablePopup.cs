/*
 * Popup the user drags by its content: a press records a grab point and captures the mouse, a move
 * shifts the offsets, and a release ends the drag.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace MiroVan.Teacher.Hepler
{
    /// <summary>
    /// 可用鼠标拖动的Popup：按住内容拖动时移动弹出位置
    /// </summary>
    public class DraggablePopup : Popup
    {
        private Point _grabPoint;

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (Child == null) return;
            _grabPoint = e.GetPosition(Child);
            // Capturing keeps move events coming even when the pointer outruns the popup.
            Child.CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (Child == null || !Child.IsMouseCaptured) return;
            // The content moves with the popup, so the grab point stays fixed in its coordinates.
            var point = e.GetPosition(Child);
            // E.g. grab at (10,5), pointer now at (30,5): the popup moves 20 right, bringing the
            // grab point back under the pointer.
            HorizontalOffset += point.X - _grabPoint.X;
            VerticalOffset += point.Y - _grabPoint.Y;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            Child?.ReleaseMouseCapture();
        }
    }
}
