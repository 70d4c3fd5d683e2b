/*
 * Adds swipe-to-reveal to RecyclerView rows as an ItemTouchHelper callback. A row dragged left
 * past its button's width settles with the button exposed instead of being swiped away, and
 * tapping the button raises ButtonPressed with the row's layout position. A state machine in _mode
 * is driven by two inputs: raw touch events on the RecyclerView, and ItemTouchHelper's OnChildDraw
 * calls carrying the current offset. OnChildDraw records the active row, canvas and offset, and
 * the nested ButtonDecoration paints the button from those fields. The caller decides which
 * holders can swipe and what the button says; a null text means no button.
 */
using System;
using AndroidX.RecyclerView.Widget;
using Android.Graphics;
using Android.Views;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using JetBrains.Annotations;
using MvvmCross.Plugin.Color.Platforms.Android;

namespace TorriVo.Droid
{
    public class SwipeController : ItemTouchHelper.Callback
    {
        /// <summary>
        /// Default: nothing open. DraggedByUser: a touch has begun. ReturningToDefault and
        /// ReturningToButtonWidth: the finger is up and the row is animating back. StoppedAtButton:
        /// the row stays pinned open until the next lift of the finger.
        /// </summary>
        private enum Mode
        {
            Default,
            DraggedByUser,
            ReturningToDefault,
            ReturningToButtonWidth,
            StoppedAtButton
        }

        private Mode _mode;
        /// <summary>
        /// The last horizontal offset passed to the base draw, negative for a left swipe. The
        /// button background spans this width.
        /// </summary>
        private float _lastDX;
        private Canvas _currentCanvas;
        private RecyclerView.ViewHolder _currentViewHolder;
        private RecyclerView _recyclerView;
        private Func<RecyclerView.ViewHolder, bool> _canBeSwiped;
        private Func<RecyclerView.ViewHolder, string> _textForButton;
        private readonly float _textSize;
        private readonly float _textPadding;
        private readonly Theme _theme;

        public SwipeController(RecyclerView recyclerView, Func<RecyclerView.ViewHolder, bool> canBeSwiped, Func<RecyclerView.ViewHolder, string> textForButton, Theme theme)
        {
            _recyclerView = recyclerView;
            _recyclerView.Touch += OnRecyclerViewTouch;
            _canBeSwiped = canBeSwiped;
            _textForButton = textForButton;
            _theme = theme;

            _textSize = recyclerView.Context.Resources.GetDimension(Resource.Dimension.swipeControllerTextSize);
            _textPadding = recyclerView.Context.Resources.GetDimension(Resource.Dimension.swipeControllerTextPadding);
        }

        public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            if (_canBeSwiped(viewHolder))
            {
                // A swipe direction is offered only before release. While the row is returning or
                // pinned, no direction is returned.
                if (_mode == Mode.Default || _mode == Mode.DraggedByUser)
                {
                    return MakeMovementFlags(0, ItemTouchHelper.Left);
                }
            }

            return MakeMovementFlags(0, 0);
        }

        public override bool OnMove(
            RecyclerView recyclerView,
            RecyclerView.ViewHolder viewHolder,
            RecyclerView.ViewHolder target)
        {
            return false;
        }

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {

        }

        public override int ConvertToAbsoluteDirection(int flags, int layoutDirection)
        {
            // While the row is returning, reporting no direction keeps ItemTouchHelper from
            // treating the release as a finished swipe. The row animates back instead, and
            // OnSwiped is not reached.
            if (_mode == Mode.ReturningToDefault || _mode == Mode.ReturningToButtonWidth)
            {
                return 0;
            }

            return base.ConvertToAbsoluteDirection(flags, layoutDirection);
        }

        public override void OnChildDraw(
            Canvas c,
            RecyclerView recyclerView,
            RecyclerView.ViewHolder viewHolder,
            float dX,
            float dY,
            int actionState,
            bool isCurrentlyActive)
        {
            if (_canBeSwiped(viewHolder))
            {
                // When a different row is drawn, the previous row is redrawn at rest and the state
                // machine restarts.
                if (_currentViewHolder != viewHolder)
                {
                    _mode = Mode.Default;
                    ResetCurrentViewHolder();
                }

                _currentCanvas = c;
                _currentViewHolder = viewHolder;

                if (actionState == ItemTouchHelper.ActionStateSwipe)
                {
                    // The offset is capped at three quarters of the list width. Example: with a
                    // width of 1000 px, a dX of -900 is drawn as -750.
                    if (dX < -recyclerView.Width * 0.75f)
                    {
                        dX = -recyclerView.Width * 0.75f;
                    }

                    float buttonWidth = CalculateButtonWidth();

                    // The return animation feeds offsets that shrink toward 0. Example: with a 200
                    // px button returning to its width, the offsets -600, -350, -190 arrive; at
                    // -190 the mode becomes StoppedAtButton, and from then on the row is drawn at
                    // -200.
                    if (_mode == Mode.ReturningToDefault && dX >= 0)
                    {
                        _mode = Mode.Default;
                    }
                    else if (_mode == Mode.ReturningToButtonWidth && dX >= -buttonWidth)
                    {
                        _mode = Mode.StoppedAtButton;
                    }

                    if (_mode == Mode.StoppedAtButton)
                    {
                        dX = -buttonWidth;
                    }
                }

                _lastDX = dX;
            }

            base.OnChildDraw(c, recyclerView, viewHolder, dX, dY, actionState, isCurrentlyActive);
        }

        private void OnRecyclerViewTouch(object sender, View.TouchEventArgs e)
        {
            // Handled is false on every path, so RecyclerView and ItemTouchHelper still receive
            // every touch; this handler only watches.
            if (_currentViewHolder == null || !_canBeSwiped(_currentViewHolder))
            {
                e.Handled = false;
                return;
            }

            var action = e.Event.Action;

            // Any touch in Default, including a plain tap, moves to DraggedByUser and clears the
            // offset.
            if (_mode == Mode.Default)
            {
                _mode = Mode.DraggedByUser;
                _lastDX = 0;
            }
            else if (_mode == Mode.DraggedByUser)
            {
                if (action == MotionEventActions.Up || action == MotionEventActions.Cancel)
                {
                    // Release decides where the row settles. Example: with a 200 px button, a last
                    // offset of -260 opens the row and makes every attached row unclickable, so
                    // the next tap reaches the button. An offset of -120 sends the row back.
                    if (Math.Abs(_lastDX) > CalculateButtonWidth())
                    {
                        _mode = Mode.ReturningToButtonWidth;
                        SetItemsClickable(false);
                    }
                    else
                    {
                        _mode = Mode.ReturningToDefault;
                    }
                }
            }
            else if (_mode == Mode.StoppedAtButton)
            {
                Dlog.Info(action);
                if (action == MotionEventActions.Up)
                {
                    // _currentViewHolder is still set at this point, so the hit test and the
                    // reported position refer to the row that was open. A lift outside the button
                    // just closes the row.
                    ResetCurrentViewHolder();
                    var buttonRect = CalculateButtonRect();
                    if (buttonRect != null && buttonRect.Contains(e.Event.GetX(), e.Event.GetY()))
                    {
                        ButtonPressed?.Invoke(this, _currentViewHolder.LayoutPosition);
                    }

                    _mode = Mode.Default;
                    _currentViewHolder = null;
                    SetItemsClickable(true);
                }
            }

            e.Handled = false;
        }

        private void ResetCurrentViewHolder()
        {
            if (_currentViewHolder != null)
            {
                base.OnChildDraw(_currentCanvas, _recyclerView, _currentViewHolder, 0, 0, ItemTouchHelper.ActionStateIdle, false);
            }
        }

        private void SetItemsClickable(bool isClickable)
        {
            // Only children attached right now are changed.
            for (int i = 0; i < _recyclerView.ChildCount; ++i)
            {
                _recyclerView.GetChildAt(i).Clickable = isClickable;
            }
        }

        /// <summary>
        /// A new Paint is built on every access, so a theme color change shows on the next draw.
        /// </summary>
        private Paint TextPaint => new()
        {
            Color = _theme.TextOnActiveBackground.ToNativeColor(),
            AntiAlias = true,
            TextSize = _textSize
        };

        private Paint BackgroundPaint => new()
        {
            Color = _theme.Active.ToNativeColor(),
        };

        public void OnDecorationDraw(Canvas canvas)
        {
            DrawButtonBackground(canvas);
            DrawButtonText(canvas);
        }
        
        private void DrawButtonBackground(Canvas canvas)
        {
            if (_currentViewHolder == null)
            {
                return;
            }

            var itemView = _currentViewHolder.ItemView;

            if (itemView == null)
            {
                return;
            }

            // Extends left from the row's right edge by the current offset; with _lastDX at 0 the
            // rectangle has no width.
            var rect = new RectF(itemView.Right + (int) _lastDX, itemView.Top, itemView.Right, itemView.Bottom);
            canvas.DrawRect(rect, BackgroundPaint);
        }

        private void DrawButtonText(Canvas canvas)
        {
            if (_currentViewHolder == null)
            {
                return;
            }

            var buttonRect = CalculateButtonRect();
            if (buttonRect == null) return;

            var text = _textForButton(_currentViewHolder);
            if (text == null) return;
            
            float textWidth = TextPaint.MeasureText(text);
            // The text is right-aligned with _textPadding from the button's edge. Its baseline
            // sits 0.4 text sizes below the row's vertical center, so the glyphs look roughly
            // centered.
            canvas.DrawText(
                text, 
                buttonRect.Right - _textPadding - textWidth, 
                buttonRect.CenterY() + _textSize * 0.4f,
                TextPaint
            );
        }

        private RectF CalculateButtonRect()
        {
            if (_currentViewHolder == null)
            {
                return null;
            }

            var itemView = _currentViewHolder.ItemView;

            if (itemView == null)
            {
                return null;
            }
            
            return new RectF(
                itemView.Right - CalculateButtonWidth(),
                itemView.Top,
                itemView.Right,
                itemView.Bottom
            );
        }

        private float CalculateButtonWidth()
        {
            if (_currentViewHolder == null)
            {
                return 0;
            }

            var text = _textForButton(_currentViewHolder);
            if (text == null) return 0;
            
            float textWidth = TextPaint.MeasureText(text);
            // Example: text 100 px wide with 20 px padding gives 100 + 44 = 144 px, leaving a
            // little more than one padding to the left of the text.
            return textWidth + _textPadding * 2.2f;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _recyclerView.Touch -= OnRecyclerViewTouch;
                _recyclerView = null;
                _currentCanvas = null;
                _currentViewHolder = null;
                _canBeSwiped = null;
                _textForButton = null;
            }
            
            base.Dispose(disposing);
        }

        public class ButtonDecoration : RecyclerView.ItemDecoration
        {
            private readonly SwipeController _swipeController;

            public ButtonDecoration(SwipeController swipeController)
            {
                _swipeController = swipeController;
            }

            /// <summary>
            /// An ItemDecoration's OnDraw runs before the rows are drawn, so the button is painted
            /// beneath the row that is sliding aside.
            /// </summary>
            public override void OnDraw(Canvas c, RecyclerView parent, RecyclerView.State state)
            {
                _swipeController.OnDecorationDraw(c);
            }
        }

        /// <summary>
        /// Carries the layout position of the row whose button was tapped.
        /// </summary>
        public event EventHandler<int> ButtonPressed;
    }
}
