using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using TemplateApp.Controls.Moons;
using TemplateApp.Controls.Planets;
using TemplateApp.Utilities;
using TemplateApp.WebClients;
using System.Collections.Generic;

namespace TemplateApp.Controls
{
	/// <summary>
	/// Centered points menu. With CENTER gravity it uses four fixed moon angles and moves Redeem
	/// and TransactionHistory into slots 0 and 1.
	/// </summary>
	class PointsPlanetMenu : PlanetMenu
	{
		public PointsPlanetMenu(Context context) :
			base(context)
        {
			Initialize();
        }

		public PointsPlanetMenu(Context context, IAttributeSet attrs) :
			base(context, attrs)
        {
			Initialize();
        }

		~PointsPlanetMenu()
		{
			AutoRefresh.OnRefresh -= RefreshPointsTotal;
		}

		public PointsPlanetMenu(Context context, IAttributeSet attrs, int defStyle) :
			base(context, attrs, defStyle)
        {
			Initialize();
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
        }

        void Initialize()
        {
			centerButton = new PointsPlanet(Resources, this);
			gravity = PlanetMenuGravity.CENTER;
		}

		// The static event keeps this view alive while subscribed, so the view subscribes only
		// while it is in a window and a removed or discarded menu can be collected.
		protected override void OnAttachedToWindow()
		{
			base.OnAttachedToWindow();
			AutoRefresh.OnRefresh += RefreshPointsTotal;
		}

		protected override void OnDetachedFromWindow()
		{
			AutoRefresh.OnRefresh -= RefreshPointsTotal;
			base.OnDetachedFromWindow();
		}

		protected override List<double> GenerateMoonAngles()
		{
			//If center gravity, have moons orbit the center button
			if (gravity == PlanetMenuGravity.CENTER)
			{
				//Move the moons so that Redeem and Transaction History are always on the top
				ReOrderMoons();
				// There are exactly four angles, so this layout assumes at most four moons.
				var angles = new List<double>();
				angles.Add(1.1 * Math.PI);
				// An angle of 0.1π places this moon up and to the right, because sine gives x and
				// cosine gives y.
				angles.Add(1 * Math.PI / 10);//First element up counter clockwise is a 18 degree turn counter clockwise
				angles.Add(3 * Math.PI / 5);
				angles.Add(8 * Math.PI / 5);
				
				return angles;
			}
			//otherwise call default
			return base.GenerateMoonAngles();
		}

		void ReOrderMoons()
		{
			int transactionHistoryPosition = -1;
			int redeemablePointsPosition = -1;
			for(int i = 0; i < moonButtons.Length; i++)
            {
				var tempType = moonButtons[i].GetType();
				if(tempType == typeof(TransactionHistory))
                {
					transactionHistoryPosition = i;
                }
				else if(tempType  == typeof(Redeem))
                {
					redeemablePointsPosition = i;
                }
            }

			bool redeemablePointsMustMove = false;
			bool transactionHistoryMustMove = false;

			// A missing button counts as position -1, so it is also treated as needing to move.
			if (redeemablePointsPosition != 0 && redeemablePointsPosition != 1)
			{
				redeemablePointsMustMove = true;
			}

			if (transactionHistoryPosition != 0 && transactionHistoryPosition != 1)
			{
				transactionHistoryMustMove = true;
			}


			// Swapping both pairs assumes the two buttons sit in slots 2 and 3, which needs at
			// least four moons.
			if(redeemablePointsMustMove && transactionHistoryMustMove)
            {
				//Switch the top two with the bottom two
				MoonButton temp = moonButtons[0];
				moonButtons[0] = moonButtons[2];
				moonButtons[2] = temp;

				temp = moonButtons[1];
				moonButtons[1] = moonButtons[3];
				moonButtons[3] = temp;
            }
			else if(redeemablePointsMustMove)
            {
				int movingItemsPositionReplacement = 0;

				//If transaction history is in the zero position, must move it to 1
				if(transactionHistoryPosition == 0)
                {
					movingItemsPositionReplacement = 1;
				}
				MoonButton temp = moonButtons[redeemablePointsPosition];
				moonButtons[redeemablePointsPosition] = moonButtons[movingItemsPositionReplacement];
				moonButtons[movingItemsPositionReplacement] = temp;
            }
			else if(transactionHistoryMustMove)
            {
				int movingItemsPositionReplacement = 0;

				//If redeemablePoints is in the zero position, must move transactionHistory to 1, otherwise leave
				if (redeemablePointsPosition == 0)
				{
					movingItemsPositionReplacement = 1;
				}
				MoonButton temp = moonButtons[transactionHistoryPosition];
				moonButtons[transactionHistoryPosition] = moonButtons[movingItemsPositionReplacement];
				moonButtons[movingItemsPositionReplacement] = temp;
			}
        }

		// The refresh pass may run on a pool thread, so the redraw is posted to the UI thread.
		async System.Threading.Tasks.Task RefreshPointsTotal()
		{
            PostInvalidate();
		}

		public void InvalidateEventResponder(object sender, EventArgs e)
        {
			Invalidate();
        }
	}
}
