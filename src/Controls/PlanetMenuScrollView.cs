/*
 * Scroll view that raises TouchMoved when a drag has moved at least one pixel, checking at most
 * once every 200 milliseconds, while passing every touch on to normal scrolling.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Widget;
using Android.Views;

namespace TemplateApp.Controls
{
    public class PlanetMenuScrollView : ScrollView
		{
			public PlanetMenuScrollView(Context context, IAttributeSet attrs) :
				base(context, attrs)
			{
				Initialize();
			}

		public PlanetMenuScrollView(Context context, IAttributeSet attrs, int defStyle) :
				base(context, attrs, defStyle)
			{
				Initialize();
			}

			private void Initialize()
			{

			}

			private DateTime mostRecentScrollCheck = DateTime.MinValue;
			/// <summary>
			/// The timestamp is updated before the check runs, so a check that throws still uses up
			/// its 200-millisecond window.
			/// </summary>
			private TimeSpan delayBetweenScrollChecks = new TimeSpan(0, 0, 0, 0, 200);
			public override bool OnTouchEvent(MotionEvent e)
			{
				if (e.ActionMasked == MotionEventActions.Move)
				{
					//Only check if the user has moved more than a pixel
					if (DateTime.Now - mostRecentScrollCheck > delayBetweenScrollChecks)
					{
						mostRecentScrollCheck = DateTime.Now;
						var prevCoords = new MotionEvent.PointerCoords();

						//Can throw when the ScrollView is just created, ignore it in this case
						try
                        {
							// Compares the oldest batched position of the first pointer with its
							// current one; moving from (10,10) to (10,12) gives distance 2 and
							// fires TouchMoved.
							e.GetHistoricalPointerCoords(0, 0, prevCoords);
							var currentCoords = new MotionEvent.PointerCoords();
							e.GetPointerCoords(0, currentCoords);


							var changeX = prevCoords.X - currentCoords.X;
							var changeY = prevCoords.Y - currentCoords.Y;


							var distance = MathF.Sqrt((changeY * changeY + changeX * changeX));

							if (distance >= 1.0f)
							{
								TouchMoved();
							}
						}
						catch {}
					}
				}
				return base.OnTouchEvent(e);
			}

            public event TouchMovedHandler TouchMoved;
			public delegate void TouchMovedHandler();
		}
}
