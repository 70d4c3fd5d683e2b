/*
 * Traces a rounded-rectangle outline into an Android Path, replacing each selected corner with a
 * fixed run of cubic curves and lines scaled by a radius. The radius is capped at 0.47 of the
 * shorter side unless the caller opts out. The outline starts on the top edge, goes round the
 * top-right, bottom-right, bottom-left and top-left corners, and closes; a corner left out of the
 * flags stays a sharp right angle.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace TorriVo.Droid
{
    public static class Squircle
    {
        /* kMaxSideRatio is a constant in the paths equation used in order to achieve the squircle shape.
            Further we are calculating the maximum radius which can be used with those paths and assure that shape is not broken */
        public const float kMaxSideRatio = 0.47f;

        /// <summary>
        /// Flags combine with |, for example BottomLeft | BottomRight is 12; Error, the zero value,
        /// selects no corners and gives a plain rectangle.
        /// </summary>
        [Flags]
        public enum Corners
        {
            Error = 0,
            TopLeft = 1,
            TopRight = 2,
            BottomLeft = 4,
            BottomRight = 8,
            All = TopLeft | TopRight | BottomLeft | BottomRight,
        }

        /// <summary>
        /// Clears the path first, so each call replaces any earlier outline rather than adding to
        /// it; every corner offset is a multiple of limitedRadius.
        /// </summary>
        public static void TraceSquircle(this Path path, float width, float height, float radius, Corners corners = Corners.All, bool ignoreLimit = false)
        {
            // For a 200 by 100 outline the cap is 47, so a requested radius of 60 becomes 47; with
            // ignoreLimit it stays 60.
            var maxRadius = Math.Min(width, height) * kMaxSideRatio;
            var limitedRadius = ignoreLimit
                ? radius
                : Math.Min(radius, maxRadius);

            var rect = new RectF { Left = 0, Top = 0, Right = width, Bottom = height };

            // Each helper turns offsets in radius units, measured inward from one corner, into
            // canvas points: with width 200 and radius 20, topRight(1.5, 0) is (170, 0).
            PointF topLeft(float X, float Y)
                => new PointF(rect.Left + (X * limitedRadius), rect.Top + (Y * limitedRadius));

            PointF topRight(float X, float Y)
                => new PointF(rect.Right - (X * limitedRadius), rect.Top + (Y * limitedRadius));

            PointF bottomRight(float X, float Y)
                => new PointF(rect.Right - (X * limitedRadius), rect.Bottom - (Y * limitedRadius));

            PointF bottomLeft(float X, float Y)
                => new PointF(rect.Left + (X * limitedRadius), rect.Bottom - (Y * limitedRadius));

            path.Reset();

            // start from top left
            if (corners.HasFlag(Corners.TopLeft))
            {
                // With the top-left corner rounded, the path starts on the top edge where that
                // corner's curve ends, about 1.53 radii from the left edge.
                var leftmostTop = topLeft(1.5286648f, 0);
                path.MoveTo(leftmostTop.X, leftmostTop.Y);
            }
            else
            {
                // Without the top-left corner the path starts on the corner point itself.
                path.MoveTo(rect.Left, rect.Top);
            }

            // top right
            if (corners.HasFlag(Corners.TopRight))
            {
                // Each rounded corner follows the same pattern: a straight run along the edge to
                // the curve's start, a cubic bend, a short line, a cubic across the diagonal, and
                // a final cubic that ends on the next edge.
                var rightmostTop = topRight(1.5286647f, 0);
                path.LineTo(rightmostTop.X, rightmostTop.Y);

                var tr_a = topRight(1.0884932f, 0);
                var tr_b = topRight(0.8684069f, 0);
                var tr_c = topRight(0.6699343f, 0.0654960f);
                path.CubicTo(tr_a.X, tr_a.Y, tr_b.X, tr_b.Y, tr_c.X, tr_c.Y);

                var tr_e = topRight(0.6314940f, 0.0749110f);
                path.LineTo(tr_e.X, tr_e.Y);

                var tr_f = topRight(0.37282392f, 0.16905883f);
                var tr_g = topRight(0.16906013f, 0.37282392f);
                var tr_h = topRight(0.07491176f, 0.6314940f);
                path.CubicTo(tr_f.X, tr_f.Y, tr_g.X, tr_g.Y, tr_h.X, tr_h.Y);

                var tr_i = topRight(0f, 0.8684069f);
                var tr_j = topRight(0f, 1.0884932f);
                var tr_k = topRight(0f, 1.5286648f);
                path.CubicTo(tr_i.X, tr_i.Y, tr_j.X, tr_j.Y, tr_k.X, tr_k.Y);
            }
            else
            {
                // An unselected corner is reached by a straight line to its exact point.
                path.LineTo(rect.Right, rect.Top);
            }

            // bottom right
            if (corners.HasFlag(Corners.BottomRight))
            {
                // Offsets are now measured up and left from the bottom-right corner, so this first
                // point lies on the right edge above it.
                var bottomRightTop = bottomRight(0, 1.5286647f);
                path.LineTo(bottomRightTop.X, bottomRightTop.Y);

                var br_l = bottomRight(0, 1.0884932f);
                var br_m = bottomRight(0, 0.8684069f);
                var br_n = bottomRight(0.06549569f, 0.6699349f);
                path.CubicTo(br_l.X, br_l.Y, br_m.X, br_m.Y, br_n.X, br_n.Y);

                var br_o = bottomRight(0.07491111f, 0.6314940f);
                path.LineTo(br_o.X, br_o.Y);

                var br_p = bottomRight(0.16905883f, 0.37282392f);
                var br_q = bottomRight(0.37282392f, 0.16905883f);
                var br_r = bottomRight(0.6314940f, 0.07491111f);
                path.CubicTo(br_p.X, br_p.Y, br_q.X, br_q.Y, br_r.X, br_r.Y);

                var br_s = bottomRight(0.8684069f, 0);
                var br_t = bottomRight(1.0884932f, 0);
                var br_u = bottomRight(1.5286647f, 0);
                path.CubicTo(br_s.X, br_s.Y, br_t.X, br_t.Y, br_u.X, br_u.Y);
            }
            else
            {
                path.LineTo(rect.Right, rect.Bottom);
            }

            // bottom left
            if (corners.HasFlag(Corners.BottomLeft))
            {
                // From the bottom edge the path runs left to the start of the bottom-left curve.
                var bottomLeftRight = bottomLeft(1.5286648f, 0);
                path.LineTo(bottomLeftRight.X, bottomLeftRight.Y);

                var bl_a = bottomLeft(1.0884930f, 0);
                var bl_v = bottomLeft(0.8684070f, 0);
                var bl_w = bottomLeft(0.6699340f, 0.0654957f);
                path.CubicTo(bl_a.X, bl_a.Y, bl_v.X, bl_v.Y, bl_w.X, bl_w.Y);

                var bl_x = bottomLeft(0.6314940f, 0.0749111f);
                path.LineTo(bl_x.X, bl_x.Y);

                var bl_y = bottomLeft(0.37282392f, 0.16905883f);
                var bl_z = bottomLeft(0.16906f, 0.37282392f);
                var bl_a2 = bottomLeft(0.0749110f, 0.631494f);
                path.CubicTo(bl_y.X, bl_y.Y, bl_z.X, bl_z.Y, bl_a2.X, bl_a2.Y);

                var bl_b2 = bottomLeft(0.0000000f, 0.8684069f);
                var bl_c2 = bottomLeft(0.0000000f, 1.0884930f);
                var bl_d2 = bottomLeft(0.000000f, 1.5286647f);
                path.CubicTo(bl_b2.X, bl_b2.Y, bl_c2.X, bl_c2.Y, bl_d2.X, bl_d2.Y);
            }
            else
            {
                path.LineTo(rect.Left, rect.Bottom);
            }

            // back to top left
            if (corners.HasFlag(Corners.TopLeft))
            {
                // The left edge is followed upward into the top-left curve, which ends at the
                // point where the path began.
                var topLeftBottom = topLeft(0, 1.5286648f);
                path.LineTo(topLeftBottom.X, topLeftBottom.Y);

                var ta_a = topLeft(0f, 1.0884930f);
                var ta_b = topLeft(0f, 0.8684070f);
                var ta_c = topLeft(0.0654960f, 0.6699340f);
                path.CubicTo(ta_a.X, ta_a.Y, ta_b.X, ta_b.Y, ta_c.X, ta_c.Y);

                var ta_d = topLeft(0.0749110f, 0.6314940f);
                path.LineTo(ta_d.X, ta_d.Y);

                var ta_e = topLeft(0.16906f, 0.372824f);
                var ta_f = topLeft(0.372824f, 0.16906f);
                var ta_g = topLeft(0.6314940f, 0.0749110f);
                path.CubicTo(ta_e.X, ta_e.Y, ta_f.X, ta_f.Y, ta_g.X, ta_g.Y);

                var ta_h = topLeft(0.8684070f, 0);
                var ta_i = topLeft(1.0884930f, 0);
                var ta_j = topLeft(1.5286648f, 0);
                path.CubicTo(ta_h.X, ta_h.Y, ta_i.X, ta_i.Y, ta_j.X, ta_j.Y);
            }
            else
            {
                path.LineTo(rect.Left, rect.Top);
            }

            // Close joins the last point to the start; when the top-left corner is rounded they
            // already coincide.
            path.Close();
        }
    }
}
