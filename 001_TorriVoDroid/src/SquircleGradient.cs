using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Xamarin.Essentials;

namespace TorriVo.Droid
{
    /// <summary>
    /// Gradient drawn from bottom to top and clipped to a path. On screens at or beyond the SQUARE
    /// aspect only the bottom two corners are rounded. Otherwise the path is a plain rectangle.
    /// </summary>
    public class SquircleGradient : GradientDrawable
    {
        private readonly Path _path;

        public SquircleGradient(int[] colors) : base (Orientation.BottomTop, colors)
        {
            _path = new Path();
        }

        public override void Draw(Canvas canvas)
        {
            // Clipping first confines the gradient to the traced outline; the saved state is
            // restored after, so what is drawn next on the canvas is not clipped.
            canvas.Save();
            canvas.ClipPath(_path);
            base.Draw(canvas);
            canvas.Restore();
        }

        protected override void OnBoundsChange(Rect bounds)
        {
            base.OnBoundsChange(bounds);
            UpdateSuperellipse();
        }

        public void UpdateSuperellipse()
        {
            var width = Bounds.Width();
            var height = Bounds.Height();

            // Do not build path in default (0, 0) size
            if (width == 0 || height == 0) return;

            // The aspect is re-read each time the bounds change, so the shape follows the current
            // display.
            if (DeviceDisplay.MainDisplayInfo.Aspect() >= AspectType.Short)
            {
                // The radius is 11% of the width, e.g. a width of 400 gives 44.
                var radius = MathF.Round(width * 0.11f);
                _path.TraceSquircle(width, height, radius, Squircle.Corners.BottomLeft | Squircle.Corners.BottomRight);
            }
            else
            {
                _path.Reset();
                _path.AddRect(new RectF(0, 0, width, height), Path.Direction.Cw);
                _path.Close();
            }
        }
    }
}
