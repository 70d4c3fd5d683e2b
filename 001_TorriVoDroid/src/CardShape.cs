/*
 * A card drawable built on SquircleShape that, each time its outline is recomputed for a new size,
 * passes its corner radius on to the two answer buttons so their corners follow the card's.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;

namespace TorriVo.Droid
{
    public class CardShape : SquircleShape
    {
        private readonly ImageButton _incorrectBtn;
        private readonly ImageButton _correctBtn;

        public CardShape(Color backgroundColor, Color shadowColor, ImageButton incorrectBtn, ImageButton correctBtn) :
            base(SquircleType.Card, backgroundColor, shadowColor)
        {
            _incorrectBtn = incorrectBtn;
            _correctBtn = correctBtn;
        }

        protected override void UpdateSuperellipse(int width, int height)
        {
            // The base update runs first for the card itself; the buttons are only adjusted
            // afterwards, and are skipped when either is null or lacks a RateButtonShape
            // background.
            base.UpdateSuperellipse(width, height);

            // Update children according to new shape in order to achieve concentric corners
            if (_incorrectBtn != null && _correctBtn != null &&
                _incorrectBtn.Background is RateButtonShape incorrectShape &&
                _correctBtn.Background is RateButtonShape correctShape)
            {
                var radius = FindRadius(width, height);

                incorrectShape.EnforceRadius(radius);
                correctShape.EnforceRadius(radius);
            }
        }
    }
}
