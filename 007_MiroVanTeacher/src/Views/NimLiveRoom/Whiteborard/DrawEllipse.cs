/*
 * Draws an outlined ellipse on a WPF Canvas from a press, drag and release, and replays the same
 * gesture from received records. On the live side StartPoint must come first: it adds the Ellipse,
 * Drawing resizes it to the box spanned by the start and current points, and EndPoint lets it go.
 * Each call returns a SharpPaintObject with the point, operation, brush and thickness. The static
 * ParseSharp scales the fractional coordinates of each batch by the canvas size and keeps the
 * replayed shape in static fields, so consecutive batches extend the same ellipse.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using MiroVan.CommonHelper;

namespace MiroVan.Teacher.Views.NimLiveRoom.Whiteborard
{
    public class DrawEllipse : IDrawSharps
    {
        private readonly Canvas _canvas;
        private Brush _brush;
        private double _thickess;
        private Point _startPoint;
        private Ellipse _ellipse;
        /// <summary>
        /// Replay state shared by every instance and every ParseSharp call; it carries the ellipse
        /// and its anchor from one batch of records to the next.
        /// </summary>
        private static Point _parseStartPoint;
        private static Ellipse _parseEllipse;
        public DrawEllipse(Canvas canvas,Brush brush,double thickess)
        {
            _canvas = canvas;
            _brush = brush;
            _thickess = thickess;
        }

        public PaintObject StartPoint(Point point)
        {
            _startPoint = point;
            _ellipse = new Ellipse { Stroke = _brush, StrokeThickness = _thickess };
            _canvas.Children.Add(_ellipse);
            return SharpPaintObject.CreatePaintObject(point, OperatorType.DrawStart, ScreenBurshType.Ellipse,
               _brush, _thickess, _canvas.RenderSize);
        }

        public PaintObject Drawing(Point point)
        {
            // The box is normalised so dragging up or left still gives a non-negative size: start
            // (10,40) and point (30,20) give left 10, top 20, width 20, height 20.
            var left = Math.Min(point.X, _startPoint.X);
            var top = Math.Min(point.Y, _startPoint.Y);
            var width = Math.Max(point.X, _startPoint.X) - left;
            var height = Math.Max(point.Y, _startPoint.Y) - top;
            _ellipse.Width = width;
            _ellipse.Height = height;
            Canvas.SetLeft(_ellipse, left);
            Canvas.SetTop(_ellipse, top);
            return SharpPaintObject.CreatePaintObject(point, OperatorType.DrawMove, ScreenBurshType.Ellipse,
                _brush, _thickess, _canvas.RenderSize);
        }

        public PaintObject EndPoint(Point point)
        {
            // Drops the reference to the finished ellipse, which stays on the canvas; a further
            // Drawing call needs StartPoint first.
            _ellipse = null;
            return SharpPaintObject.CreatePaintObject(point, OperatorType.DrawEnd, ScreenBurshType.Ellipse,
                _brush, _thickess, _canvas.RenderSize);
        }
        public static void ParseSharp(Canvas canvas,
            List<SharpPaintObject> ellipseRecords)
        {
            if (ellipseRecords == null || ellipseRecords.Count <= 0)
            {
                return;
            }
            // Records hold coordinates as fractions of the sender's canvas, so multiplying by this
            // canvas's RenderSize maps them here: 0.5 on an 800-wide canvas gives x 400.
            var firstPoint = new Point(ellipseRecords[0].XPoint * canvas.RenderSize.Width,
                ellipseRecords[0].YPoint * canvas.RenderSize.Height);
            if (ellipseRecords[0].OperatorType == OperatorType.DrawStart)
            {
                CreateNewSharp(canvas, firstPoint, ellipseRecords[0].BrushCorlor, ellipseRecords[0].BrushThickness);
            }
            else
            {
                // A batch that continues a stroke while no ellipse is being replayed starts one at
                // its own first point, and the shape grows from there.
                if (_parseEllipse == null)
                {
                    CreateNewSharp(canvas, firstPoint, ellipseRecords[0].BrushCorlor, ellipseRecords[0].BrushThickness);
                }
                var left = Math.Min(firstPoint.X, _parseStartPoint.X);
                var top = Math.Min(firstPoint.Y, _parseStartPoint.Y);
                var width = Math.Max(firstPoint.X, _parseStartPoint.X) - left;
                var height = Math.Max(firstPoint.Y, _parseStartPoint.Y) - top;
                _parseEllipse.Width = width;
                _parseEllipse.Height = height;
                Canvas.SetLeft(_parseEllipse, left);
                Canvas.SetTop(_parseEllipse, top);
            }
            // Applies records 1 to Count-2 against the stored anchor; with 5 records, indices 1, 2
            // and 3 are used.
            for (int i = 1, length = ellipseRecords.Count - 1; i < length; i++)
            {
                var points = new Point(ellipseRecords[i].XPoint * canvas.RenderSize.Width,
                    ellipseRecords[i].YPoint * canvas.RenderSize.Height);
                var left = Math.Min(points.X, _parseStartPoint.X);
                var top = Math.Min(points.Y, _parseStartPoint.Y);
                var width = Math.Max(points.X, _parseStartPoint.X) - left;
                var height = Math.Max(points.Y, _parseStartPoint.Y) - top;
                _parseEllipse.Width = width;
                _parseEllipse.Height = height;
                Canvas.SetLeft(_parseEllipse, left);
                Canvas.SetTop(_parseEllipse, top);
            }
        }
        /// <summary>
        /// Parses the colour string with BrushConverter and makes the new ellipse and its anchor
        /// the static replay target.
        /// </summary>
        private static void CreateNewSharp(Canvas canvas, Point firstPoint, string brushCorlor, float brushThickness)
        {
            _parseEllipse = new Ellipse
            {
                Stroke = (SolidColorBrush)(new BrushConverter().ConvertFrom(brushCorlor)),
                StrokeThickness = brushThickness
            };
            _parseStartPoint = firstPoint;
            canvas.Children.Add(_parseEllipse);
        }
        public void Clear() { }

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
