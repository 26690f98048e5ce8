/*
 * Wraps one cubic Bézier segment in a black, 2-unit-thick Path for a canvas, with the chain Path →
 * PathGeometry → one PathFigure → one BezierSegment built once in the constructor. Update walks
 * that same chain back from the Path's Data and moves the start, both control points and the end
 * in place. The Path object already on screen is therefore reshaped rather than replaced.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace TriggerActionsViewer.Curve
{
    public class BezierCurve
    {
        public Path _bezierPath;

        private PathGeometry pathGeometry;
        private PathFigureCollection pathFigureCollection;
        private PathFigure pathFigure;
        private PathSegmentCollection pathSegCollection;
        private BezierSegment bzSeg;

        public BezierCurve(Point startP, Point p1, Point p2, Point endP)
        {

            bzSeg = new BezierSegment();
            bzSeg.Point1 = p1;
            bzSeg.Point2 = p2;
            bzSeg.Point3 = endP;

            pathSegCollection = new PathSegmentCollection();
            pathSegCollection.Add(bzSeg);

            pathFigure = new PathFigure();
            pathFigure.StartPoint = startP;
            pathFigure.Segments = pathSegCollection;

            pathFigureCollection = new PathFigureCollection();
            pathFigureCollection.Add(pathFigure);

            pathGeometry = new PathGeometry();
            pathGeometry.Figures = pathFigureCollection;

            _bezierPath = new Path();
            _bezierPath.Stroke = System.Windows.Media.Brushes.Black;
            _bezierPath.StrokeThickness = 2;
            _bezierPath.Data = pathGeometry;
        }

        /// <summary>
        /// Takes the end point second and the control points last, unlike the constructor. The
        /// casts throw if Data no longer holds a PathGeometry whose first segment is a
        /// BezierSegment.
        /// </summary>
        public void Update(Point startP, Point endP, Point p1, Point p2)
        {
            pathGeometry = (PathGeometry)_bezierPath.Data;
            pathFigureCollection = pathGeometry.Figures;
            pathFigure = pathFigureCollection[0];
            pathSegCollection = pathFigure.Segments;
            bzSeg = (BezierSegment)pathSegCollection[0];

            bzSeg.Point1 = p1;
            bzSeg.Point2 = p2;
            bzSeg.Point3 = endP;

            pathFigure.StartPoint = startP;
        }
    }
}
