using System;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace TorriVo.Droid
{
    /// <summary>
    /// A squircle filled with one colour, with an optional soft shadow, rounded on the requested
    /// corners. The radius follows the shape's type and size unless a parent enforces one.
    /// </summary>
    public class SquircleShape : ShapeDrawable
    {
        public const float ShadowRadius = 6f;
        public const int ShadowTransparency = 40;

        private readonly SquircleType _type;
        private readonly Squircle.Corners _corners;
        private readonly Path _path;
        private readonly Paint _paint;
        private readonly Color _shadowColor;
        private float? _enforcedRadius;

        public SquircleShape(SquircleType type, Color backgroundColor, Color shadowColor = default, Squircle.Corners corners = Squircle.Corners.All)
        {
            _type = type;
            _corners = corners;
            _path = new Path();
            _paint = new Paint(PaintFlags.AntiAlias) { Color = backgroundColor };
            _shadowColor = shadowColor;
        }

        public override void Draw(Canvas canvas)
        {
            canvas.DrawPath(_path, _paint);
        }

        protected override void OnBoundsChange(Rect bounds)
        {
            base.OnBoundsChange(bounds);

            // Zero-size bounds are skipped until real ones arrive.
            if (Bounds.Width() != 0 && Bounds.Height() != 0)
            {
                UpdateSuperellipse(Bounds.Width(), Bounds.Height());
            }
        }

        protected virtual void UpdateSuperellipse(int width, int height)
        {
            // A transparent shadow colour, the default, draws no shadow.
            if (_shadowColor.A != 0)
            {
                _paint.SetShadowLayer(ShadowRadius, 0, ShadowRadius * 0.5f,
                                      new Color(_shadowColor.R, _shadowColor.G, _shadowColor.B, ShadowTransparency));
            }
            _path.TraceSquircle(width, height, _enforcedRadius ?? FindRadius(width, height), _corners, _enforcedRadius.HasValue);
        }

        /// <summary>
        /// Badges and lines are pill-shaped; cards and buttons take a share of their shorter side.
        /// </summary>
        public float FindRadius(int width, int height)
        {
            var side = Math.Min(width, height);
            switch (_type)
            {
                case SquircleType.Badge:
                case SquircleType.Line:
                    return side * 0.5f;
                case SquircleType.Card:
                case SquircleType.RhymeCard:
                    return side * 0.12f;
                default:
                    return side * 0.3f;
            }
        }

        /// <summary>
        /// Keeps a parent's radius, so the corners stay concentric with it.
        /// </summary>
        public void EnforceRadius(float radius)
        {
            _enforcedRadius = radius;
            if (Bounds.Width() != 0 && Bounds.Height() != 0)
            {
                UpdateSuperellipse(Bounds.Width(), Bounds.Height());
                InvalidateSelf();
            }
        }
    }
}
