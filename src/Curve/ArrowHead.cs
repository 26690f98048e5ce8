/*
 * Draws a filled black triangle whose tip sits on the point given to Update and which points along
 * an angle in degrees, with 0 pointing right and 90 pointing down on screen. The constructor
 * builds the three-point polygon once. Update recomputes the points for a new angle, writes them
 * into that same collection in place and moves the polygon on its Canvas.
 */
using System.Windows;
using System.Windows.Media;

namespace TriggerActionsViewer.Curve
{
    public class ArrowHead
    {
        private const double ARROW_WIDTH = 6;
        private const double ARROW_HEIGHT = 6;

        public System.Windows.Shapes.Polygon _arrowHeadPolygon;

        public double _angle = 0.0;
        private Point _arrowPos;

        public ArrowHead()
        {
            _arrowHeadPolygon = new System.Windows.Shapes.Polygon();
            _arrowHeadPolygon.Fill = System.Windows.Media.Brushes.Black;
            _arrowHeadPolygon.Stroke = System.Windows.Media.Brushes.Black;

            Point _pt1;
            Point _pt2;
            Point _pt3;
            GetArrowPoints(_angle, out _pt1, out _pt2, out _pt3);

            _arrowHeadPolygon.Points = new PointCollection() { _pt1, _pt2, _pt3 };
        }

        /// <summary>
        /// The triangle (0,0), (6,6), (12,0) is shifted by (-6,-6) so its tip lands on the origin,
        /// then turned by angle - 90; e.g. angle 0 gives (-6,6), (0,0), (-6,-6), a tip pointing
        /// right.
        /// </summary>
        private static void GetArrowPoints(double angle, out Point pt1, out Point pt2, out Point pt3)
        {
            double cx = ARROW_WIDTH;
            double cy = ARROW_HEIGHT;

            pt1 = new Point(0, 0);
            pt2 = new Point(cx, cy);
            pt3 = new Point(cx * 2, 0);

            Matrix mtrx;
            mtrx = new Matrix();
            mtrx.Translate(-cx, -cy);
            mtrx.Rotate(angle - 90);

            pt1 *= mtrx;
            pt2 *= mtrx;
            pt3 *= mtrx;
        }

        public void Update(Point pt, double angle)
        {

            Point _pt1;
            Point _pt2;
            Point _pt3;
            GetArrowPoints(angle, out _pt1, out _pt2, out _pt3);
            _arrowHeadPolygon.Points[0] = _pt1;
            _arrowHeadPolygon.Points[1] = _pt2;
            _arrowHeadPolygon.Points[2] = _pt3;

            _arrowPos = pt;
            System.Windows.Controls.Canvas.SetLeft(_arrowHeadPolygon, pt.X);
            System.Windows.Controls.Canvas.SetTop(_arrowHeadPolygon, pt.Y);
        }
        public Point GetArrowPos()
        {
            return _arrowPos;
        }
    }
}
