/*
 * Squircle drawable for an answer button with a given fill and chosen rounded corners.
 */
using Android.Graphics;
using Android.Graphics.Drawables;

namespace TorriVo.Droid
{
    public class RateButtonShape : SquircleShape
    {
        public RateButtonShape(Color backgroundColor, Squircle.Corners corners)
            : base(SquircleType.AnswerButton, backgroundColor, corners: corners)
        {
        }
    }
}
