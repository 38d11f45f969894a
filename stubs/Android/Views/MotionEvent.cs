// Stand-in for the Android platform: Android.Views.MotionEvent and its enums.
using System;
using System.Collections.Generic;

namespace Android.Views
{
    /// <summary>
    /// One touch event of a single pointer, with the positions it passed since the last event (history).
    /// </summary>
    public sealed class MotionEvent : Java.Lang.Object
    {
        private readonly List<(float X, float Y)> history = new List<(float X, float Y)>();

        private MotionEvent(long downTime, long eventTime, MotionEventActions action, float x, float y)
        {
            DownTime = downTime;
            EventTime = eventTime;
            Action = action;
            X = x;
            Y = y;
        }

        /// <summary>
        /// The meta state passed in is dropped in both overloads, where Android keeps it in the
        /// event.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState)
        {
            return new MotionEvent(downTime, eventTime, action, x, y);
        }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            return new MotionEvent(downTime, eventTime, action, x, y);
        }

        /// <summary>Adds an earlier position of the pointer (oldest first).</summary>
        public void AddBatch(long eventTime, float x, float y, float pressure, float size, MetaKeyStates metaState)
        {
            // Pressure, size and meta state are ignored; only the position and time of each sample
            // are kept.
            history.Add((X, Y));
            X = x;
            Y = y;
            EventTime = eventTime;
        }

        /// <summary>A copy of this event with the given history of earlier positions (oldest first).</summary>
        internal MotionEvent WithHistory(IEnumerable<(float X, float Y)> earlier)
        {
            var copy = new MotionEvent(DownTime, EventTime, Action, X, Y);
            copy.history.AddRange(earlier);
            return copy;
        }

        public long DownTime { get; }

        public long EventTime { get; private set; }

        public MotionEventActions Action { get; private set; }

        public MotionEventActions ActionMasked
        {
            get { return Action & MotionEventActions.Mask; }
        }

        public int ActionIndex
        {
            get { return 0; }
        }

        public float X { get; private set; }

        public float Y { get; private set; }

        public float RawX
        {
            get { return X + offsetX; }
        }

        public float RawY
        {
            get { return Y + offsetY; }
        }

        private float offsetX;
        private float offsetY;

        /// <summary>
        /// Every event here has exactly one pointer, so ActionIndex and pointer ids are 0 and any
        /// other pointer index throws; Android events can carry several pointers.
        /// </summary>
        public int PointerCount
        {
            get { return 1; }
        }

        public int HistorySize
        {
            get { return history.Count; }
        }

        public float GetX()
        {
            return X;
        }

        public float GetY()
        {
            return Y;
        }

        public float GetX(int pointerIndex)
        {
            CheckPointer(pointerIndex);
            return X;
        }

        public float GetY(int pointerIndex)
        {
            CheckPointer(pointerIndex);
            return Y;
        }

        public int GetPointerId(int pointerIndex)
        {
            CheckPointer(pointerIndex);
            return 0;
        }

        public float GetHistoricalX(int pos)
        {
            return history[pos].X;
        }

        public float GetHistoricalY(int pos)
        {
            return history[pos].Y;
        }

        public void GetPointerCoords(int pointerIndex, PointerCoords outPointerCoords)
        {
            CheckPointer(pointerIndex);
            outPointerCoords.X = X;
            outPointerCoords.Y = Y;
        }

        public void GetHistoricalPointerCoords(int pointerIndex, int pos, PointerCoords outPointerCoords)
        {
            CheckPointer(pointerIndex);
            if (pos < 0 || pos >= history.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(pos), "invalid historical position " + pos);
            }
            outPointerCoords.X = history[pos].X;
            outPointerCoords.Y = history[pos].Y;
        }

        /// <summary>Moves the event (into a child's coordinates).</summary>
        public void OffsetLocation(float deltaX, float deltaY)
        {
            X += deltaX;
            Y += deltaY;
            offsetX -= deltaX;
            offsetY -= deltaY;
            for (int i = 0; i < history.Count; i++)
            {
                history[i] = (history[i].X + deltaX, history[i].Y + deltaY);
            }
        }

        public void SetAction(MotionEventActions action)
        {
            Action = action;
        }

        /// <summary>
        /// Nothing is pooled here, so recycling does nothing and the event stays usable afterwards,
        /// unlike Android.
        /// </summary>
        public void Recycle()
        {
        }

        private static void CheckPointer(int pointerIndex)
        {
            if (pointerIndex != 0)
            {
                throw new ArgumentOutOfRangeException(nameof(pointerIndex), "pointerIndex out of range");
            }
        }

        public override string ToString()
        {
            return "MotionEvent { action=" + Action + ", x=" + X + ", y=" + Y + " }";
        }

        /// <summary>The coordinates of a pointer.</summary>
        public sealed class PointerCoords : Java.Lang.Object
        {
            public float X { get; set; }

            public float Y { get; set; }

            public float Pressure { get; set; }

            public float Size { get; set; }
        }
    }

    /// <summary>
    /// Actions of a MotionEvent.
    /// </summary>
    [Flags]
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        Outside = 4,
        PointerDown = 5,
        PointerUp = 6,
        HoverMove = 7,
        Scroll = 8,
        HoverEnter = 9,
        HoverExit = 10,
        Mask = 255,
        PointerIndexMask = 65280,
        PointerIndexShift = 8
    }

    /// <summary>
    /// Meta key state of an event.
    /// </summary>
    [Flags]
    public enum MetaKeyStates
    {
        None = 0,
        ShiftOn = 1,
        AltOn = 2
    }

    /// <summary>
    /// Placement of content within a view.
    /// </summary>
    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        AxisSpecified = 1,
        AxisPullBefore = 2,
        AxisPullAfter = 4,
        AxisXShift = 0,
        AxisYShift = 4,
        Top = 48,
        Bottom = 80,
        Left = 3,
        Right = 5,
        CenterVertical = 16,
        FillVertical = 112,
        CenterHorizontal = 1,
        FillHorizontal = 7,
        Center = 17,
        Fill = 119,
        ClipVertical = 128,
        ClipHorizontal = 8,
        Start = 8388611,
        End = 8388613,
        HorizontalGravityMask = 7,
        VerticalGravityMask = 112,
        RelativeLayoutDirection = 8388608
    }

    /// <summary>
    /// Window flags.
    /// </summary>
    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 128,
        Fullscreen = 1024,
        Secure = 8192,
        TranslucentStatus = 67108864,
        DrawsSystemBarBackgrounds = -2147483648
    }

    /// <summary>
    /// Soft input (keyboard) modes of a window.
    /// </summary>
    [Flags]
    public enum SoftInput
    {
        StateHidden = 2,
        StateAlwaysHidden = 3,
        AdjustResize = 16,
        AdjustPan = 32
    }
}
