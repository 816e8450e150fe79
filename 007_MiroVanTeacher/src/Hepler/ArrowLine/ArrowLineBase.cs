/*
 * Base of the arrowed shapes: subclasses fill pathfigLine (start point and polysegLine points) into
 * pathgeo, and this adds an arrow head at the end of the last segment.
 */
using System.Windows.Media;
using System.Windows.Shapes;

namespace MiroVan.Teacher.Hepler.ArrowLine
{
    /// <summary>
    /// 带箭头的线基类
    /// </summary>
    public abstract class ArrowLineBase : Shape
    {
        /// <summary>
        /// Full angle between the two barbs in degrees; each barb lies half of it, 22.5°, off the
        /// line.
        /// </summary>
        private const double ArrowAngle = 45;
        private const double ArrowLength = 12;

        /// <summary>
        /// Subclasses refill these for each request; the head figure is appended to pathgeo every
        /// time.
        /// </summary>
        protected PathGeometry pathgeo = new PathGeometry();
        protected PathFigure pathfigLine = new PathFigure();
        protected PolyLineSegment polysegLine = new PolyLineSegment();
        private readonly PathFigure _pathfigHead = new PathFigure();
        private readonly PolyLineSegment _polysegHead = new PolyLineSegment();

        protected ArrowLineBase()
        {
            // Wires each figure to its segment once; later calls only change the points.
            pathfigLine.Segments.Add(polysegLine);
            _pathfigHead.Segments.Add(_polysegHead);
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                var count = polysegLine.Points.Count;
                if (count > 0)
                {
                    var end = polysegLine.Points[count - 1];
                    // Direction back from the tip: to the previous point, or to the start point
                    // when there is only one point.
                    var back = (count > 1 ? polysegLine.Points[count - 2] : pathfigLine.StartPoint) - end;
                    // A zero-length last segment has no direction, so no head is drawn.
                    if (back.Length > 0)
                    {
                        back.Normalize();
                        back *= ArrowLength;
                        var matrix = new Matrix();
                        // Rotation accumulates: +22.5° places the first barb, then -45° leaves
                        // -22.5° for the second, giving an open V through the tip.
                        matrix.Rotate(ArrowAngle / 2);
                        _pathfigHead.StartPoint = end + back * matrix;
                        matrix.Rotate(-ArrowAngle);
                        _polysegHead.Points.Clear();
                        _polysegHead.Points.Add(end);
                        _polysegHead.Points.Add(end + back * matrix);
                        pathgeo.Figures.Add(_pathfigHead);
                    }
                }
                return pathgeo;
            }
        }
    }
}
