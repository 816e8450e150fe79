/*
 * Draws an arrowed polyline by rebuilding the inherited path geometry from the Points collection
 * every time WPF asks for the shape's geometry.
 */
using System.Windows;
using System.Windows.Media;

namespace MiroVan.Teacher.Hepler.ArrowLine
{
    /// <summary>
    /// 带箭头的折线
    /// </summary>
    public class ArrowPolyline : ArrowLineBase
    {
        #region Points

        /// <summary>
        /// Points,该类折线点坐标集合依赖属性
        /// </summary>
        public static readonly DependencyProperty PointsProperty =
            DependencyProperty.Register("Points",
                typeof(PointCollection),
                typeof(ArrowPolyline),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Points,该类折线点坐标集合
        /// </summary>
        public PointCollection Points
        {
            // Replacing the whole collection invalidates measure, so the shape is laid out and
            // drawn again.
            get => (PointCollection)GetValue(PointsProperty);
            set => SetValue(PointsProperty, value);
        }
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public ArrowPolyline()
        {
            // Gives each instance its own non-null collection, which DefiningGeometry needs
            // because it reads Points.Count without a null check.
            Points = new PointCollection();
        }

        /// <summary>
        /// 定义该类幾何
        /// </summary>
        protected override Geometry DefiningGeometry
        {
            // Clears and rebuilds pathgeo's figures on every read, so edits to Points show up the
            // next time geometry is requested. No points leaves no figure. One point adds a figure
            // with only a start point.
            get
            {
                //清除集合重新制定
                pathgeo.Figures.Clear();
                if (Points.Count > 0)
                {
                    //为折线段落的开始赋值
                    pathfigLine.StartPoint = Points[0];

                    //清空折线段的坐标集合的值，重新赋
                    polysegLine.Points.Clear();
                    // Starts at index 1 because Points[0] is already the figure's start point. For
                    // example, three points give a start point plus two segment points.
                    for (var i = 1; i < Points.Count; i++)
                    {
                        polysegLine.Points.Add(Points[i]);
                    }

                    pathgeo.Figures.Add(pathfigLine);
                }

                return base.DefiningGeometry;
            }
        }
    }
}
