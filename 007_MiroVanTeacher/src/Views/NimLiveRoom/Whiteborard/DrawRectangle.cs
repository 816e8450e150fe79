/*
 * Draws rectangles on a WPF canvas in two ways: live from pointer input through instance members,
 * and by replaying received paint records through static members. Live drawing follows StartPoint,
 * then Drawing calls, then EndPoint. StartPoint places a stroked rectangle, and each Drawing call
 * resizes it between the anchor and the current point. Each of these steps returns a PaintObject
 * tagged with its operator type. ParseSharp rebuilds the same shape from a list of
 * SharpPaintObject records, keeping its rectangle and anchor in static fields shared by all
 * replays.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using MiroVan.CommonHelper;



namespace MiroVan.Teacher.Views.NimLiveRoom.Whiteborard
{
    public class DrawRectangle : IDrawSharps
    {
        #region 构造函数
        public DrawRectangle(Canvas canvas, Brush brush, double thickess)
        {
            _canvas = canvas;
            _brush = brush;
            _thickess = thickess;
        }

       

        #endregion


        #region 成员字段/对象

        /// <summary>
        /// 绘制的矩形。
        /// </summary>
        Rectangle _rectangle;

        private readonly Canvas _canvas;

        private Brush _brush;

        private double _thickess;

        /// <summary>
        /// Anchor corner fixed by StartPoint; Drawing measures the rectangle from here to the
        /// current point.
        /// </summary>
        private Point _startPoint;

        /// <summary>
        /// Static so that a record batch not starting with DrawStart keeps resizing the rectangle
        /// begun by an earlier ParseSharp call.
        /// </summary>
        private static Point _parseStartPoint;

        private static Rectangle _parseRectangle;

        #endregion

        /// <summary>
        /// Adds a zero-size rectangle at the pointer and reports DrawStart; it must run before
        /// Drawing, which dereferences _rectangle.
        /// </summary>
        public PaintObject StartPoint(Point point)
        {
            _startPoint = point;
            _rectangle = new Rectangle
            {
                Stroke = _brush,
                StrokeThickness = _thickess

            };
            Canvas.SetLeft(_rectangle, point.X);
            Canvas.SetTop(_rectangle, point.Y);
            _canvas.Children.Add(_rectangle);

            return SharpPaintObject.CreatePaintObject(point, OperatorType.DrawStart, ScreenBurshType.DrawRectangle, _brush, _thickess, _canvas.RenderSize);
            
        }
        /// <summary>
        /// Normalizes so the rectangle grows in any drag direction: start (50,40) and point (20,70)
        /// give left 20, top 40, width 30, height 30.
        /// </summary>
        public PaintObject Drawing(Point point)
        {
            var left = System.Math.Min(point.X, _startPoint.X);
            var top = System.Math.Min(point.Y, _startPoint.Y);
            var width = System.Math.Max(point.X, _startPoint.X) - left;
            var height = System.Math.Max(point.Y, _startPoint.Y) - top;
            _rectangle.Width = width;
            _rectangle.Height = height;
            Canvas.SetLeft(_rectangle, left);
            Canvas.SetTop(_rectangle, top);

			return SharpPaintObject.CreatePaintObject(point, OperatorType.DrawMove, ScreenBurshType.DrawRectangle, _brush, _thickess,_canvas.RenderSize);
        }
        /// <summary>
        /// Leaves the rectangle as the last Drawing call sized it and only emits the DrawEnd
        /// record.
        /// </summary>
        public PaintObject EndPoint(Point point)
        {
            return SharpPaintObject.CreatePaintObject(point, OperatorType.DrawEnd, ScreenBurshType.DrawRectangle, _brush, _thickess, _canvas.RenderSize);
        }

        /// <summary>
        /// Record coordinates are scaled by the canvas render size, so (0.5, 0.25) on an 800x600
        /// canvas lands at (400, 150); a null or empty list does nothing.
        /// </summary>
        public static void ParseSharp(Canvas canvas, List<SharpPaintObject> rectangleRecords)
        {
            if (rectangleRecords == null || rectangleRecords.Count <= 0)
            {
                return;
            }
            Point firstPoint = new Point(rectangleRecords[0].XPoint * canvas.RenderSize.Width, rectangleRecords[0].YPoint * canvas.RenderSize.Height);

			if (rectangleRecords[0].OperatorType == OperatorType.DrawStart)
			{
                CreateNewSharp(canvas, firstPoint, rectangleRecords[0].BrushCorlor, rectangleRecords[0].BrushThickness);
			}
			else
			{
                // A continuation batch with no rectangle yet starts one at its own first point,
                // which then sizes it to zero width and height.
                if (_parseRectangle == null)
                {
                    CreateNewSharp(canvas, firstPoint, rectangleRecords[0].BrushCorlor, rectangleRecords[0].BrushThickness);
                }

                var left = System.Math.Min(firstPoint.X, _parseStartPoint.X);
                var top = System.Math.Min(firstPoint.Y, _parseStartPoint.Y);
                var width = System.Math.Max(firstPoint.X, _parseStartPoint.X) - left;
                var height = System.Math.Max(firstPoint.Y, _parseStartPoint.Y) - top;
                _parseRectangle.Width = width;
                _parseRectangle.Height = height;
                Canvas.SetLeft(_parseRectangle, left);
                Canvas.SetTop(_parseRectangle, top);
			}

			// Visits indexes 1 through Count-2: with 5 records it applies 1, 2 and 3.
			for (int i = 1, count = rectangleRecords.Count - 1; i < count; i++)
			{
                Point point = new Point(rectangleRecords[i].XPoint * canvas.RenderSize.Width, rectangleRecords[i].YPoint * canvas.RenderSize.Height);
                var left = System.Math.Min(point.X, _parseStartPoint.X);
                var top = System.Math.Min(point.Y, _parseStartPoint.Y);
                var width = System.Math.Max(point.X, _parseStartPoint.X) - left;
                var height = System.Math.Max(point.Y, _parseStartPoint.Y) - top;
                _parseRectangle.Width = width;
                _parseRectangle.Height = height;
                Canvas.SetLeft(_parseRectangle, left);
                Canvas.SetTop(_parseRectangle, top);
			}
        }
        private static void CreateNewSharp(Canvas canvas, Point firstPoint, string brushCorlor, float brushThickness)
        {
            // The color string is parsed by WPF's BrushConverter and the result is cast to
            // SolidColorBrush.
            _parseRectangle = new Rectangle
            {
                Stroke = (SolidColorBrush)new BrushConverter().ConvertFrom(brushCorlor),
                StrokeThickness = brushThickness

            };
            _parseStartPoint = firstPoint;
            Canvas.SetLeft(_parseRectangle, firstPoint.X);
            Canvas.SetTop(_parseRectangle, firstPoint.Y);
            canvas.Children.Add(_parseRectangle);
        }
        public void Clear()
        {

        }

        /// <summary>
        /// Affects rectangles made by later StartPoint calls and every record emitted afterward;
        /// the stroke of a rectangle already on the canvas stays as it was.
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
