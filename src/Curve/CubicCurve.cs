/*
 * Draws and maintains cubic Bezier connectors on a WPF Canvas, each linking a source page or
 * element to a target page or element, with an arrow head, two hidden control-point markers and an
 * action label. CubicCurve resolves its endpoints from the elements' Canvas positions plus any
 * positioned parent canvases, asks Utils for control points based on the curve's order, and
 * recomputes the arrow's point and angle where the curve meets the target rectangle.
 * CubicCurveManager keys curves by the four elements plus the order, adds or removes each curve's
 * five visuals on one parent canvas, and reuses an existing curve rather than creating a
 * duplicate.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace TriggerActionsViewer.Curve
{
    /// <summary>
    /// One connector: holds the four endpoint elements, the positioned parent canvases used to
    /// offset them, and the visuals that Update and UpdateCubicCurveEndPoint reposition.
    /// </summary>
    public class CubicCurve
    {
        public BezierCurve _bezierCurve;
        public ArrowHead _arrowHead;

        public Rectangle _control1;
        public Rectangle _control2;

        /// <summary>
        /// Each base field is the endpoint's parent Canvas, kept only when that canvas has
        /// Canvas.Left set. Its offset is added to convert the endpoint's local coordinates into
        /// the drawing canvas's coordinates.
        /// </summary>
        public FrameworkElement _srcbasePage;
        public FrameworkElement _srcbaseElement;
        public FrameworkElement _targetbasePage;
        public FrameworkElement _targetbaseElement;

        public FrameworkElement _srcPage;
        public FrameworkElement _srcElement;
        public FrameworkElement _targetPage;
        public FrameworkElement _targetElement;

        public TextBlock _actionText;
        /// <summary>
        /// Index that separates parallel curves between the same endpoints. It is passed to
        /// Utils.GetControlPointsFromOrder and is part of the manager's lookup key.
        /// </summary>
        public int _order;

        /// <summary>
        /// When true, the end point is the target's right centre shifted 30 right instead of its
        /// left centre.
        /// </summary>
        public bool bSameSrcTargetPage;
        /// <summary>
        /// Builds every visual once. Positions set here are provisional: the arrow head gets no
        /// position, and the label is not placed until Update runs, which the manager does right
        /// after construction.
        /// </summary>
        public CubicCurve(FrameworkElement srcP, FrameworkElement srcE, FrameworkElement tarP, FrameworkElement tarE, int nth, string text = "", bool bSamePage = false)
        {
            bSameSrcTargetPage = bSamePage;

            SetSourceAndTargetElement(srcP, srcE, tarP, tarE);

            _order = nth;
            Point start, end;
            // Endpoints must be resolved after SetSourceAndTargetElement, since they read the base
            // canvases it fills in.
            GetStartEndPointsFromFrameworkElements(bSameSrcTargetPage, out start, out end);

            Point pc1, pc2; 
            // control point
            Utils.GetControlPointsFromOrder(_order, start, end, _controlDiff, out pc1, out pc2, bSameSrcTargetPage);

            _control1 = CreateControlPoint(pc1);
            _control2 = CreateControlPoint(pc2);

            // create the bezier curve
            _bezierCurve = new BezierCurve(start, pc1, pc2, end);

            Point pt;
            double angle;
            GetArrowPositionAngle(start, end, pc1, pc2, out pt, out angle); // arrow head 
            _arrowHead = new ArrowHead();

            _actionText = new TextBlock();
            _actionText.Text = text;
            _actionText.TextTrimming = TextTrimming.CharacterEllipsis;
            _actionText.ToolTip = _actionText.Text;
            _actionText.FontSize = 12;
            _actionText.Padding = new Thickness(5, 0, 5, 0);
            _actionText.FontFamily = new System.Windows.Media.FontFamily("Tahoma");
            _actionText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#333333"));
            // The label starts hidden and only appears through SetActionNameVisibility(true).
            _actionText.Visibility = Visibility.Hidden;
            _actionText.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#eeeeee"));
        }
        /// <summary>
        /// Canvas.GetLeft returns NaN for a canvas with no Left set. Such a parent is dropped so
        /// its offset is not added. A null argument leaves the matching base field untouched.
        /// </summary>
        private void SetSourceAndTargetElement(FrameworkElement srcP, FrameworkElement srcE, FrameworkElement tarP, FrameworkElement tarE )
        {
            if(srcP != null)
            {
                _srcbasePage = srcP.Parent as Canvas;
                if (_srcbasePage != null && Double.IsNaN(Canvas.GetLeft(_srcbasePage)))
                {
                    _srcbasePage = null;
                }
            }
            _srcPage = srcP;

            if(srcE != null)
            {
                _srcbaseElement = srcE.Parent as Canvas;
                if (_srcbaseElement != null && Double.IsNaN(Canvas.GetLeft(_srcbaseElement)))
                {
                    _srcbaseElement = null;
                }
            }            
            _srcElement = srcE;

            if(tarP != null)
            {
                _targetbasePage = tarP.Parent as Canvas;
                if(_targetbasePage != null && Double.IsNaN(Canvas.GetLeft(_targetbasePage)))
                {
                    _targetbasePage = null;
                }
            }
            _targetPage = tarP;

            if(tarE != null)
            {
                _targetbaseElement = tarE.Parent as Canvas;
                if (_targetbaseElement != null && Double.IsNaN(Canvas.GetLeft(_targetbaseElement)))
                {
                    _targetbaseElement = null;
                }
            }
            
            _targetElement = tarE;
        }

        /// <summary>
        /// Redraws the curve to an explicit end point instead of the target element's. rc, when
        /// non-empty, replaces the computed target rectangle used to place the arrow. bSamePage is
        /// taken from the caller, not from bSameSrcTargetPage.
        /// </summary>
        public void UpdateCubicCurveEndPoint(Point endP, Rect? rc = null, bool bSamePage = false)
        {
            Point start;
            GetStartPointFromFrameworkElement(out start);

            Point pc1, pc2;
            // control point
            Utils.GetControlPointsFromOrder(_order, start, endP, _controlDiff, out pc1, out pc2, bSamePage);

            UpdateElementPos(_control1, pc1);
            UpdateElementPos(_control2, pc2);
            _bezierCurve.Update(start, endP, pc1, pc2);

            Point pt;
            double angle;
            GetArrowPositionAngle(start, endP, pc1, pc2, out pt, out angle, rc);
            _arrowHead.Update(pt, angle);

            // The label is centred on the curve point at parameter 0.333333, which lies nearer the
            // start than the end.
            Point pt2 = Utils.GetCubicCurvePoint(start, pc1, pc2, endP, 0.333333);
            UpdateElementPos(_actionText, pt2);
        }

        private void GetStartEndPointsFromFrameworkElements(bool bSamePage, out Point startP, out Point endP)
        {
            GetStartPointFromFrameworkElement(out startP);
            GetEndPointFromFrameworkElement(out endP, bSamePage);
        }
        /// <summary>
        /// An element start point is the element's right centre within its base element canvas,
        /// shifted by the page canvas offset. Without an element, the page's own right centre is
        /// used.
        /// </summary>
        private void GetStartPointFromFrameworkElement(out Point startP)
        {            
            if (_srcElement != null)
            {
                double x, y;
                x = Utils.GetRightCenterPoint(_srcElement, _srcbaseElement).X + Utils.GetLeftOfBaseCanvas(_srcbasePage);
                y = Utils.GetRightCenterPoint(_srcElement, _srcbaseElement).Y + Utils.GetTopOfBaseCanvas(_srcbasePage);
                startP = new Point(x, y);
                return;
            }
            startP = Utils.GetRightCenterPoint(_srcPage, _srcbasePage);
        }
        public void GetEndPointFromFrameworkElement(out Point endP, bool bSamePage = false)
        {
            // Same-page links end at the target's right centre plus 30, so start and end are not
            // both on the same edge point. For example, a right centre of (200,80) gives an end
            // point of (230,80).
            if (bSamePage) //targetpage same as srcpage
            {
                double x, y;

                if (_targetElement != null)
                {
                    x = Utils.GetRightCenterPoint(_targetElement, _targetbaseElement).X + Utils.GetLeftOfBaseCanvas(_targetbasePage) + 30;
                    y = Utils.GetRightCenterPoint(_targetElement, _targetbaseElement).Y + Utils.GetTopOfBaseCanvas(_targetbasePage);
                    endP = new Point(x, y);
                    return;
                }
                Point ep = Utils.GetRightCenterPoint(_targetPage, _targetbasePage);
                endP = new Point(ep.X + 30, ep.Y);
                return;
            }
            // Links between pages end at the target's left centre, offset by the page canvas in
            // the same way as the start point.
            if (_targetElement != null)
            {
                double x, y;
                x = Utils.GetLeftCenterPoint(_targetElement, _targetbaseElement).X + Utils.GetLeftOfBaseCanvas(_targetbasePage);
                y = Utils.GetLeftCenterPoint(_targetElement, _targetbaseElement).Y + Utils.GetTopOfBaseCanvas(_targetbasePage);
                endP = new Point(x, y);
                return;
            }
            endP = Utils.GetLeftCenterPoint(_targetPage, _targetbasePage);
        }
        /// <summary>
        /// _controlDiff is static, so this changes the spacing for every curve, including curves
        /// that already exist once they are next updated.
        /// </summary>
        public void SetControlDiff(double diff)
        {
            _controlDiff = diff;
        }
        public void SetActionNameVisibility(bool v)
        {
            if (v)
            {
                _actionText.Visibility = Visibility.Visible;
            }
            else
            {
                _actionText.Visibility = Visibility.Hidden;
            }
        }
        public void SetActionNameText(string name)
        {
            _actionText.Text = name;
        }
        /// <summary>
        /// Unlike the Brush overload, this also recolours the label text.
        /// </summary>
        public void SetColor(Color color)
        {
            Brush brush = new SolidColorBrush(color);
            SetColor(brush);
            _actionText.Foreground = brush;
        }
        public void SetColor(Brush brush)
        {
            _bezierCurve._bezierPath.Stroke = brush;
            _arrowHead._arrowHeadPolygon.Fill = brush;
            _arrowHead._arrowHeadPolygon.Stroke = brush;
        }
        /// <summary>
        /// Recomputes the whole curve from the stored elements. Call it after any endpoint element
        /// or its canvas moves.
        /// </summary>
        public void Update()
        {
            Point start, end;
            GetStartEndPointsFromFrameworkElements(bSameSrcTargetPage, out start, out end);
            Point pc1, pc2;
            Utils.GetControlPointsFromOrder(_order, start, end, _controlDiff, out pc1, out pc2, bSameSrcTargetPage);

            UpdateElementPos(_control1, pc1);
            UpdateElementPos(_control2, pc2);
            _bezierCurve.Update(start, end, pc1, pc2);

            // angle of arrow head
            Point pt;
            double angle;
            GetArrowPositionAngle(start, end, pc1, pc2, out pt, out angle);
            _arrowHead.Update(pt, angle);

            // action text
            Point pt2 = Utils.GetCubicCurvePoint(start, pc1, pc2, end, 0.333333);
            UpdateElementPos(_actionText, pt2);
        }
        /// <summary>
        /// Centres the element on p. Auto-sized elements, such as the label, have NaN Width or
        /// Height and are offset by a fixed 10 on each axis instead. For example, a 2x2 marker at
        /// (100,50) gets Left 99 and Top 49, while the label gets Left 90 and Top 40 at the same
        /// point.
        /// </summary>
        private void UpdateElementPos(FrameworkElement fe, Point p)
        {
            if( Double.IsNaN(fe.Width) || Double.IsNaN(fe.Height) )
            {
                Canvas.SetLeft(fe, p.X - 10);
                Canvas.SetTop(fe, p.Y - 10);
            }
            else
            {
                Canvas.SetLeft(fe, p.X - fe.Width / 2);
                Canvas.SetTop(fe, p.Y - fe.Height / 2);
            }
            
        }
        /// <summary>
        /// Control markers are 2x2 red squares centred on the point and hidden by default.
        /// </summary>
        private Rectangle CreateControlPoint(Point p)
        {
            var c = new Rectangle();
            c.Width = 2;
            c.Height = 2;
            Canvas.SetLeft(c, p.X - c.Width / 2);
            Canvas.SetTop(c, p.Y - c.Height / 2);
            c.Fill = System.Windows.Media.Brushes.Red;
            c.Visibility = Visibility.Hidden;
            return c;
        }
        /// <summary>
        /// Builds the target rectangle in drawing-canvas coordinates, unless a non-empty
        /// receivedRect overrides it. It then finds a curve parameter against that rectangle and
        /// uses that one parameter for both the arrow point and its rotation.
        /// </summary>
        private void GetArrowPositionAngle(Point startP, Point endP,Point p1, Point p2, out Point pt, out double angle, Rect? receivedRect = null)
        {
            Rect rect;
            if( receivedRect != null && receivedRect.HasValue && !receivedRect.Value.IsEmpty)
            {
                rect = receivedRect.Value;
            }
            else
            {
                // An element's rectangle adds both its page canvas and element canvas offsets. A
                // page's rectangle adds only the page canvas offset. Width and Height come
                // straight from the element, so they are NaN if it is auto-sized.
                if (_targetElement != null)
                    rect = new Rect(Utils.GetLeftOfBaseCanvas(_targetbasePage) + Canvas.GetLeft(_targetElement) + Utils.GetLeftOfBaseCanvas(_targetbaseElement),
                                        Utils.GetTopOfBaseCanvas(_targetbasePage) + Canvas.GetTop(_targetElement) + Utils.GetTopOfBaseCanvas(_targetbaseElement),
                                            _targetElement.Width, _targetElement.Height);
                else
                    rect = new Rect(Canvas.GetLeft(_targetPage) + Utils.GetLeftOfBaseCanvas(_targetbasePage),
                                        Canvas.GetTop(_targetPage) + Utils.GetTopOfBaseCanvas(_targetbasePage),
                                            _targetPage.Width, _targetPage.Height);
            }
            
            double l = Utils.FindTimeOfIntersectRect(startP, p1, p2, endP, rect, 0.5);
            pt = Utils.GetCubicCurvePoint(startP, p1, p2, endP, l);
            angle = Utils.GetRotateOfArrowAtPosition(startP, p1, p2, endP, l);
        }
        /// <summary>
        /// Same computation as GetArrowPositionAngle, but for any target. Only the target's
        /// immediate parent canvas offset is added, and only when that canvas has Left set.
        /// </summary>
        public void FindArrowPositionAngleToTarget(FrameworkElement target, Point startP, Point endP, Point p1, Point p2, out Point pt, out double angle)
        {
            FrameworkElement page = target.Parent as Canvas;
            if (page != null && Double.IsNaN(Canvas.GetLeft(page))) page = null;

            Rect rect = new Rect(Canvas.GetLeft(target) + Utils.GetLeftOfBaseCanvas(page),
                        Canvas.GetTop(target) + Utils.GetTopOfBaseCanvas(page),
                        target.Width, target.Height);
            double l = Utils.FindTimeOfIntersectRect(startP, p1, p2, endP, rect, 0.5);
            pt = Utils.GetCubicCurvePoint(startP, p1, p2, endP, l);
            angle = Utils.GetRotateOfArrowAtPosition(startP, p1, p2, endP, l);
        }
        static public double _controlDiff = 30;
    }
   
    /// <summary>
    /// Owns the curves drawn on one canvas. Each curve is identified by source page, source
    /// element, target page, target element and order, compared by reference.
    /// </summary>
    public class CubicCurveManager
    {
        private bool _bHead;
        private Canvas _pCanvas;
        public List<CubicCurve> _cubicCurveList = new List<CubicCurve>();
        private Color _color = Colors.Black;

        public static Brush _brush = System.Windows.Media.Brushes.Black;
        public bool _bShowControlPoints;

        public void SetHead(bool b)
        {
            _bHead = b;
        }
        public CubicCurveManager(Canvas parent)
        {
            _pCanvas = parent;
        }
        /// <summary>
        /// When a matching curve exists it is only updated, and text and bSamePage are ignored.
        /// Otherwise the new curve's five visuals are added to the canvas, the curve is registered,
        /// and Update gives the label and arrow their first real positions.
        /// </summary>
        public void Draw(FrameworkElement srcP, FrameworkElement srcE, FrameworkElement targetP, FrameworkElement targetE, int nth = 0, string text = "", bool bSamePage = false)
        {
            // find CubicCurve first
            CubicCurve cc = FindCurveFromList(srcP, srcE, targetP, targetE, nth);
            if (cc != null)
            {
                // just update
                cc.Update();
                return; // now return. Update whenever moving pages
            }

            // new CubicCurve
            var cubicCurve = new CubicCurve(srcP, srcE, targetP, targetE, nth, text, bSamePage);
           
            _pCanvas.Children.Add(cubicCurve._bezierCurve._bezierPath);
            _pCanvas.Children.Add(cubicCurve._arrowHead._arrowHeadPolygon);
            _pCanvas.Children.Add(cubicCurve._control1);
            _pCanvas.Children.Add(cubicCurve._control2);
            _pCanvas.Children.Add(cubicCurve._actionText);

            _cubicCurveList.Add(cubicCurve);

            cubicCurve.Update(); // update
        }
        /// <summary>
        /// Removes all five visuals that Draw added, then the list entry. It does nothing if no
        /// curve matches.
        /// </summary>
        public void RemoveCurve(FrameworkElement srcP, FrameworkElement srcE, FrameworkElement targetP, FrameworkElement targetE, int nth)
        {
            var cc = FindCurveFromList(srcP, srcE, targetP, targetE, nth);
            if (cc != null)
            {
                _pCanvas.Children.Remove(cc._bezierCurve._bezierPath);
                _pCanvas.Children.Remove(cc._control1);
                _pCanvas.Children.Remove(cc._control2);
                _pCanvas.Children.Remove(cc._actionText);
                _pCanvas.Children.Remove(cc._arrowHead._arrowHeadPolygon);

                _cubicCurveList.Remove(cc);
            }
        }
        /// <summary>
        /// visible defaults to false, so recolouring without passing true also hides the action
        /// label.
        /// </summary>
        public void SetColor(Color color, FrameworkElement srcP, FrameworkElement srcE, FrameworkElement targetP, FrameworkElement targetE, int order, bool visible = false)
        {
            CubicCurve cc = FindCurveFromList(srcP, srcE, targetP, targetE, order);
            if (cc != null)
            {
                cc.SetColor(color);
                cc.SetActionNameVisibility(visible);
            }
        }
        /// <summary>
        /// Returns the first curve whose four elements match by reference and whose order matches.
        /// Null elements match curves stored with null, and null is returned when nothing matches.
        /// </summary>
        public CubicCurve FindCurveFromList(FrameworkElement srcP, FrameworkElement srcE, FrameworkElement targetP, FrameworkElement targetE, int order)
        {
            foreach (var cc in _cubicCurveList)
            {
                if (cc._srcPage == srcP &&
                    cc._srcElement == srcE &&
                    cc._targetPage == targetP &&
                    cc._targetElement == targetE && 
                    cc._order == order)
                {
                    return cc;
                }
            }            
            return null;
        }
    }    
}
