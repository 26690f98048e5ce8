/*
 * Geometry helpers for drawing Bézier connectors with arrow heads between elements placed on a
 * Canvas. Curve points and tangents come from the cubic Bernstein formulas, applied to X and Y
 * separately. FindTimeOfIntersectRect bisects the curve parameter to find where the curve enters a
 * target rectangle, and GetRotateOfArrowAtPosition turns the tangent there into the degree angle
 * ArrowHead.Update expects. Anchor and control points are derived from elements' Canvas.Left/Top,
 * optionally offset by a base canvas.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TriggerActionsViewer.Curve
{
    public class Utils
    {

        public static double GetDistance(Point pt1, Point pt2)
        {
            Vector vec1 = new Vector(pt1.X, pt1.Y);
            Vector vec2 = new Vector(pt2.X, pt2.Y);
            return (vec2 - vec1).Length;
        }
        /// <summary>
        /// Places a point at fraction diff along p1→p2, truncated to whole units, then pushes it
        /// sideways by amount along the normal (dy, -dx); e.g. p1 (0,0), p2 (10,0), diff 0.5,
        /// amount 4 gives (5, -4).
        /// </summary>
        public static Point GetControlPoint(Point p1, Point p2, double diff, double amount)
        {
            Point controlPt = new Point(0, 0);
            Vector vec1 = new Vector(p2.Y - p1.Y, p1.X - p2.X);
            vec1.Normalize();
            vec1 *= amount;

            controlPt.X = (int)(p1.X + diff * (p2.X - p1.X));
            controlPt.Y = (int)(p1.Y + diff * (p2.Y - p1.Y));
            controlPt.X += vec1.X;
            controlPt.Y += vec1.Y;

            return controlPt;
        }
        
        /// <summary>
        /// Uses s = 1 - t; a t outside [0,1] returns 0 rather than being clamped. E.g. 0, 0, 10, 10
        /// at t = 0.5 gives 0 + 0 + 3.75 + 1.25 = 5.
        /// </summary>
        public static double GetCubicCurveValue(double P0, double P1, double P2, double P3, double t)
        {
            if (t < 0 || t > 1)
                return 0;
            double s = 1 - t;
            double p = s * s * s * P0 + 3 * s * s * t * P1 + 3 * s * t * t * P2 + t * t * t * P3;
            return p;
        }

        public static Point GetCubicCurvePoint(Point P0, Point P1, Point P2, Point P3, double t)
        {
            double x = GetCubicCurveValue(P0.X, P1.X, P2.X, P3.X, t);
            double y = GetCubicCurveValue(P0.Y, P1.Y, P2.Y, P3.Y, t);

            return new Point(x, y);
        }

        // 베지어 커브는 rect 안으로 들어오는 시점이 정확이 보장되지 않아서
        // 이를 언제부터 시작할 것인지 구하는 함수.
        // 커브는 끝점인 1 에서 무조건 rect 내부에 있다.
        // 커브가 rect를 지나 1 도달과 동시에 rect접하는 경우도 있지만, 그렇지 않을 수 있다.
        // 그조 rect 내부에 들어오는 시점 중, 제일 마지막 값을 구해주는 함수.
        // 이분 방식으로 O(logn) 의 복잡도로 계산한다.
        public static double FindTimeOfIntersectRect(Point P0, Point P1, Point P2, Point P3, Rect rc, double t = 0.5, double min = 0, double max = 1)
        {
            double errorRange = 0.1;
            Point endPt = Utils.GetCubicCurvePoint(P0, P1, P2, P3, 1);
            if (!rc.Contains(endPt))
            {
                // rc 내부에 없는 경우의 값을 리턴한다.
                return 1;
            }
            // 끝점에서 rc에 접하는 경우를 방지하기 위해서, 끝점보다 살짜 앞에 값으로 초기화
            double ignorePointRate = 0.98;
            // If the curve is already outside at t = 0.98, the search jumps there, so only the
            // last 2% gets bisected; e.g. with min 0 and max 1, the next call has min 0.98 and t
            // 0.99.
            if (t < ignorePointRate)
            {
                var pt1 = Utils.GetCubicCurvePoint(P0, P1, P2, P3, ignorePointRate);
                if (!rc.Contains(pt1))
                {
                    t = ignorePointRate;
                }
            }
            Point pt = Utils.GetCubicCurvePoint(P0, P1, P2, P3, t);
            if (rc.Contains(pt))
            {
                // errorRange is in drawing units, not in t: a point inside the rect and within 0.1
                // of any edge counts as the entry point.
                if( Math.Abs(pt.X - rc.Left) < errorRange )
                {
                    return t;
                }
                else if( Math.Abs(pt.X - rc.Right) < errorRange )
                {
                    return t;
                }
                else if (Math.Abs(pt.Y - rc.Top) < errorRange)
                {
                    return t;
                }
                else if (Math.Abs(pt.Y - rc.Bottom) < errorRange)
                {
                    return t;
                }
                var pt2 = Utils.GetCubicCurvePoint(P0, P1, P2, P3, min);
                if (rc.Contains(pt2))
                {
                    // min 위치에서 rc 포함하면, 이게 제일 최신이다.
                    return min;
                }
            }

            // An inside t becomes the new upper bound and an outside t the new lower bound, and
            // the midpoint is tried next; e.g. t 0.5 inside gives max 0.5 and next t 0.25.
            if (rc.Contains(pt))
            {
                max = t;
                t = (min + max) / 2;
                t = FindTimeOfIntersectRect(P0, P1, P2, P3, rc, t, min, max);
            }
            else
            {
                min = t;
                t = (min + max) / 2;
                t = FindTimeOfIntersectRect(P0, P1, P2, P3, rc, t, min, max);
            }
            return t;
        }

        /// <summary>
        /// Derivative of the cubic with respect to t, 0 outside [0,1]; for 0, 0, 10, 10 at t = 0.5
        /// it gives 0 + 15 + 0 = 15.
        /// </summary>
        public static double GetDerivativeOfCubicCurveValue(double P0, double P1, double P2, double P3, double t)
        {
            if (t < 0 || t > 1)
                return 0;
            double s = 1 - t;
            double p = 3 * s * s * (P1 - P0) + 6 * s * t * (P2 - P1) + 3 * t * t * (P3 - P2);
            return p;
        }

        /// <summary>
        /// Returns the tangent angle in degrees, using ArrowHead.Update's convention. Atan covers
        /// only -90..90, so a leftward tangent (dx &lt; 0) is shifted by -180; e.g. dx -1, dy 0
        /// gives -180, pointing left, and dx 0 with dy &gt; 0 gives 90, pointing down.
        /// </summary>
        public static double GetRotateOfArrowAtPosition(Point P0, Point P1, Point P2, Point P3, double t)
        {
            double dx = GetDerivativeOfCubicCurveValue(P0.X, P1.X, P2.X, P3.X, t);
            double dy = GetDerivativeOfCubicCurveValue(P0.Y, P1.Y, P2.Y, P3.Y, t);
            double ratio = dy / dx;
            double angle = Math.Atan(ratio) * 180 / Math.PI;
            if (dx < 0)
            {
                angle -= 180.0;
            }
            return angle;
        }

        /// <summary>
        /// The anchor is 10 units left of the element's left edge, at half its height. A Width or
        /// Height that is NaN (unset) or 0 fails the &gt; 0 test and leaves that coordinate 0; e.g.
        /// left 100, top 50, 80×40 gives (90, 70).
        /// </summary>
        public static Point GetLeftCenterPoint(FrameworkElement fe, FrameworkElement baseComp = null)
        {
            double l, t;
            GetPositionWithBaseCanvas(fe, baseComp, out l, out t);
            double x = 0.0;
            double y = 0.0;
            if (fe.Width > 0.0)
            {
                x = l - 10.0;
            }
            if (fe.Height > 0.0)
            {
                y = fe.Height / 2 + t;
            }
            return new Point(x, y);
        }
        /// <summary>
        /// The right anchor sits 18 units inside the right edge: left 100 and width 80 give x 162,
        /// with y found as on the left.
        /// </summary>
        public static Point GetRightCenterPoint(FrameworkElement fe, FrameworkElement baseComp = null)
        {
            double l, t;
            GetPositionWithBaseCanvas(fe, baseComp, out l, out t);
            double x = 0.0;
            double y = 0.0;
            if (fe.Width > 0.0)
            {
                x = fe.Width + l - 18.0; // left로 돌아가는 것.
            }
            if (fe.Height > 0.0)
            {
                y = fe.Height / 2 + t;
            }
            return new Point(x, y);
        }
        private static void GetPositionWithBaseCanvas(FrameworkElement fe, FrameworkElement baseComp, out double left, out double top)
        {
            left = Canvas.GetLeft(fe) + GetLeftOfBaseCanvas(baseComp);
            top = Canvas.GetTop(fe) + GetTopOfBaseCanvas(baseComp);
        }

        /// <summary>
        /// Canvas offset of a base canvas; a base left out as absent (null) adds nothing.
        /// </summary>
        public static double GetLeftOfBaseCanvas(FrameworkElement baseComp)
        {
            return baseComp != null ? Canvas.GetLeft(baseComp) : 0.0;
        }
        public static double GetTopOfBaseCanvas(FrameworkElement baseComp)
        {
            return baseComp != null ? Canvas.GetTop(baseComp) : 0.0;
        }

        // nth : 0 -> 1 -> 2 <- (1) <- (0) 번갈아 가는 순서로 증가하는 번호
        public static int GetControlPointsFromOrder(int nth, Point startP, Point endP, double controlDiff, out Point p1, out Point p2, bool bSameTarget = false)
        {
            // Integer division pairs the order numbers: 0 → 0, 1 and 2 → 1, 3 and 4 → 2.
            nth = (nth + 1) / 2;

            controlDiff += 100;

            // # bzcurve
            double bzlength = startP.X - endP.X;
            // The vertical offset is nonzero only when the start lies right of the end. E.g. start
            // (300, 50), end (100, 80), controlDiff 0 gives 100 and 10, so p1 (400, 60) and p2 (0,
            // 90), or (200, 90) for the same target.
            bzlength = (bzlength > 0) ? bzlength / 20 : 0;
            p1 = new Point(startP.X + controlDiff, startP.Y + bzlength);
            if (bSameTarget)
            {
                p2 = new Point(endP.X + controlDiff, endP.Y + bzlength);
            }
            else
            {
                p2 = new Point(endP.X - controlDiff, endP.Y + bzlength);
            }
            return nth;
        }
    }
}
