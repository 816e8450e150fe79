/*
 * Draws freehand strokes as a Polyline on a WPF Canvas and replays them from records. StartPoint
 * creates the polyline with the current brush and thickness and must come before Drawing, which
 * appends each pointer position; every call returns a SharpPaintObject to send. The static
 * ParseSharp rebuilds strokes from batches of records whose coordinates are fractions of the
 * canvas size.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using MiroVan.CommonHelper;

namespace MiroVan.Teacher.Views.NimLiveRoom.Whiteborard
{
    public class DrawLine : IDrawSharps
    {
        private readonly Canvas _canvas;
        private Brush _brush;
        private double _thickess;
        private Point _startPoint;
        private Polyline _polyline;
        public DrawLine(Canvas canvas,Brush brush,double thickess)
        {
            _canvas = canvas;
            _brush = brush;
            _thickess = thickess;
        }

        public PaintObject StartPoint(Point point)
        {
            _startPoint = point;
            _polyline = new Polyline{Stroke = _brush,StrokeThickness = _thickess};
            _polyline.Points.Add(_startPoint);
            _canvas.Children.Add(_polyline);
            return SharpPaintObject.CreatePaintObject(point, OperatorType.DrawStart, ScreenBurshType.Line,
               _brush, _thickess, _canvas.RenderSize);
        }

        public PaintObject Drawing(Point point)
        {
            _polyline.Points.Add(point);
            return SharpPaintObject.CreatePaintObject(point, OperatorType.DrawMove, ScreenBurshType.Line,
                _brush, _thickess, _canvas.RenderSize);
        }

        public PaintObject EndPoint(Point point)
        {
            return SharpPaintObject.CreatePaintObject(point, OperatorType.DrawEnd, ScreenBurshType.Line,
                _brush, _thickess, _canvas.RenderSize);
        }
        public static void ParseSharp(Canvas canvas,
            List<SharpPaintObject> lineRecords)
        {
            if (lineRecords == null || lineRecords.Count <= 0)
            {
                return;
            }
            var firstPoint = new Point(lineRecords[0].XPoint * canvas.RenderSize.Width,
                lineRecords[0].YPoint * canvas.RenderSize.Height);
            // The colour arrives as a string and is parsed with BrushConverter; only a DrawStart
            // batch uses it.
            Brush brush =
                (SolidColorBrush)(new BrushConverter().ConvertFrom(lineRecords[0].BrushCorlor));
            var brushThickness = lineRecords[0].BrushThickness;
            Polyline polyline = null;
            if (lineRecords[0].OperatorType == OperatorType.DrawStart)
            {
                polyline = new Polyline { Stroke = brush, StrokeThickness = brushThickness };
                canvas.Children.Add(polyline);
            }
            else
            {
                // A continuing batch extends the canvas's last child, so the stroke must still be
                // the newest element; if that child is not a Polyline the batch is dropped.
                polyline = canvas.Children[canvas.Children.Count - 1] as Polyline;
                if (polyline == null)
                {
                    return;
                }
            }
            polyline.Points.Add(firstPoint);
            // Adds records 1 to Count-2; with 4 records, indices 1 and 2.
            for (int i = 1, length = lineRecords.Count - 1; i < length; i++)
            {
                var points = new Point(lineRecords[i].XPoint * canvas.RenderSize.Width,
                    lineRecords[i].YPoint * canvas.RenderSize.Height);
                polyline.Points.Add(points);
            }
        }
        public void Clear() { }

        /// <summary>
        /// The polyline already drawn keeps its stroke, but records sent from now on carry the new
        /// brush, and the next StartPoint uses it.
        /// </summary>
        public void SetBrush(Brush brush)
        {
            _brush = brush;
        }

        public void SetThickness(double thickness)
        {
            _thickess = thickness;
        }
    }
}
