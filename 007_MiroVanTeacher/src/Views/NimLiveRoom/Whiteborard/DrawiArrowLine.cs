/*
 * Draws a straight arrow line on a WPF Canvas from a drag and replays it from records. StartPoint
 * must come first: it fixes both ends at the press point and adds the ArrowLine, and Drawing then
 * moves only the second end to the pointer. Each call returns a SharpPaintObject to send. The
 * static ParseSharp scales received fractional coordinates by the canvas size and keeps the
 * replayed arrow in static fields, so consecutive batches of one drag keep moving the same arrow.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MiroVan.CommonHelper;
using MiroVan.Teacher.Hepler.ArrowLine;

namespace MiroVan.Teacher.Views.NimLiveRoom.Whiteborard
{
    public class DrawiArrowLine : IDrawSharps
    {
        private readonly Canvas _canvas;
        private Brush _brush;
        private double _thickess;
        private Point _startPoint;
        private ArrowLine _arrowLine;
        private static Point _parseStartPoint;
        /// <summary>
        /// Replay target shared across instances and ParseSharp calls.
        /// </summary>
        private static ArrowLine _parseArrowLine;
        public DrawiArrowLine(Canvas canvas, Brush brush, double thickess)
        {
            _canvas = canvas;
            _brush = brush;
            _thickess = thickess;
        }

        public PaintObject StartPoint(Point point)
        {
            _startPoint = point;
            _arrowLine = new ArrowLine { X1 = _startPoint.X, Y1 = _startPoint.Y, X2 = _startPoint.X, Y2 = _startPoint.Y, Stroke = _brush, StrokeThickness = _thickess };
            _canvas.Children.Add(_arrowLine);
            return SharpPaintObject.CreatePaintObject(point, OperatorType.DrawStart, ScreenBurshType.ArrowLine,
               _brush, _thickess, _canvas.RenderSize);
        }

        public PaintObject Drawing(Point point)
        {
            _arrowLine.X2 = point.X;
            _arrowLine.Y2 = point.Y;
            return SharpPaintObject.CreatePaintObject(point, OperatorType.DrawMove, ScreenBurshType.ArrowLine,
                _brush, _thickess, _canvas.RenderSize);
        }

        /// <summary>
        /// Only reports the release point; the arrow already ends where the last Drawing call put
        /// it.
        /// </summary>
        public PaintObject EndPoint(Point point)
        {
            return SharpPaintObject.CreatePaintObject(point, OperatorType.DrawEnd, ScreenBurshType.ArrowLine,
                _brush, _thickess, _canvas.RenderSize);
        }
        public static void ParseSharp(Canvas canvas,
            List<SharpPaintObject> arrowLineRecords)
        {
            if (arrowLineRecords == null || arrowLineRecords.Count <= 0)
            {
                return;
            }
            var firstPoint = new Point(arrowLineRecords[0].XPoint * canvas.RenderSize.Width,
                arrowLineRecords[0].YPoint * canvas.RenderSize.Height);
            if (arrowLineRecords[0].OperatorType == OperatorType.DrawStart)
            {
                CreateNewSharp(canvas, firstPoint, arrowLineRecords[0].BrushCorlor, arrowLineRecords[0].BrushThickness);
            }
            else
            {
                // A continuing batch with no arrow being replayed starts a new zero-length one at
                // its first point.
                if (_parseArrowLine == null)
                {
                    CreateNewSharp(canvas, firstPoint, arrowLineRecords[0].BrushCorlor, arrowLineRecords[0].BrushThickness);
                }
                _parseArrowLine.X2 = firstPoint.X;
                _parseArrowLine.Y2 = firstPoint.Y;
            }
            // Records 1 to Count-2 each move the second end; with 3 records only index 1 is
            // applied.
            for (int i = 1, length = arrowLineRecords.Count - 1; i < length; i++)
            {
                var points = new Point(arrowLineRecords[i].XPoint * canvas.RenderSize.Width,
                    arrowLineRecords[i].YPoint * canvas.RenderSize.Height);
                _parseArrowLine.X2 = points.X;
                _parseArrowLine.Y2 = points.Y;
            }
        }
        /// <summary>
        /// Both ends start at the first point, so the arrow has zero length until a later record
        /// moves X2 and Y2; the colour string is parsed by BrushConverter.
        /// </summary>
        private static void CreateNewSharp(Canvas canvas, Point firstPoint, string brushCorlor, float brushThickness)
        {
            _parseArrowLine = new ArrowLine
            {
                Stroke = (SolidColorBrush)(new BrushConverter().ConvertFrom(brushCorlor)),
                StrokeThickness = brushThickness,
                X1 = firstPoint.X,
                Y1 = firstPoint.Y,
                X2 = firstPoint.X,
                Y2 = firstPoint.Y
            };
            _parseStartPoint = firstPoint;
            canvas.Children.Add(_parseArrowLine);
        }
        public void Clear() { }

        /// <summary>
        /// Affects arrows started later; the arrow being drawn keeps its stroke.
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
