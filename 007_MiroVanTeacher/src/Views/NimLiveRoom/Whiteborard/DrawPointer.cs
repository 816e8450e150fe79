/*
 * Shares the presenter's pointer position as a moving marker rather than a stroke. Only Drawing
 * produces a record: a Pointer operation with a transparent brush and zero thickness. StartPoint
 * and EndPoint return null, so press and release make no record.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MiroVan.CommonHelper;

namespace MiroVan.Teacher.Views.NimLiveRoom.Whiteborard
{
    public class DrawPointer : IDrawSharps
    {
        private readonly Canvas _canvas;
        public DrawPointer(Canvas canvas)
        {
            _canvas = canvas;
        }

        public PaintObject StartPoint(Point point)
        {
            return null;
        }

        public PaintObject EndPoint(Point point)
        {
            return null;
        }

        public PaintObject Drawing(Point point)
        {
            return SharpPaintObject.CreatePaintObject(point, OperatorType.Pointer, ScreenBurshType.Pointer,
               Brushes.Transparent, 0, _canvas.RenderSize);
        }

        public void SetBrush(Brush brush)
        {
        }

        public void SetThickness(double thickness)
        {
        }

        public void Clear()
        {
        }
        /// <summary>
        /// Shows the image if it is collapsed and puts its top-left corner at the record's point
        /// scaled by the canvas size; 0.25 on a 400-high canvas gives 100.
        /// </summary>
        public static void ParseSharp(Canvas canvas, SharpPaintObject paintObject, Image pointImage)
        {
            if (pointImage.Visibility == Visibility.Collapsed)
            {
                pointImage.Visibility = Visibility.Visible;
            }
            var point = new Point(paintObject.XPoint * canvas.RenderSize.Width,
                paintObject.YPoint * canvas.RenderSize.Height);
            Canvas.SetLeft(pointImage, point.X);
            Canvas.SetTop(pointImage, point.Y);
        }
    }
}
