/*
 * A circular button that draws one of two shared bitmaps scaled to its radius and, when not
 * hidden, draws a multi-line title beside the circle with an optional shadow. LoadBitmaps must run
 * before any instance is built, because Initialize and setTransform divide by the bitmap's width
 * and height. The first instance creates the shared text paint. Position, radius and alignment set
 * textPosition, which Draw and ContainsPoint both read. ContainsPoint repeats Draw's line layout
 * so that a touch on the text counts as a hit before the base circle test.
 */
using System;
using System.Linq;
using Android.Graphics;
using static Android.Graphics.Paint;

namespace TemplateApp {
	public class MoonButton : CircleButton {

		/// <summary>
		/// Created once, by the first instance's Initialize, from the loaded text size and colour
		/// at that moment.
		/// </summary>
		protected static Paint textPaint;
		protected Android.Content.Res.Resources resources;

		public static Bitmap bitmap { get; set; }
		public static Bitmap highlightBitmap { get; set; }
		public Align textAlign;
		public string Title = "";
		/// <summary>
		/// The x is the centre moved one radius left for Right alignment and one radius right for
		/// any other alignment.
		/// </summary>
		protected float[] textPosition;
		/// <summary>
		/// Fractions of the text size, so a text size of 40 shifts the shadow 2 pixels right and 2
		/// pixels down.
		/// </summary>
		protected float[] shadowOffset = new float[] { 0.05f, 0.05f };
		protected Color shadowColor = Color.Black;


		public MoonButton( Android.Content.Res.Resources pRes, Android.Views.View ParentView ) : base( 0, 0, ParentView ) {
			resources = pRes;
			Initialize();
		}

		public MoonButton( Android.Content.Res.Resources pRes, float xPos, float yPos, Android.Views.View ParentView, float pRadius = 0, float pRotation = 0 ) : base( xPos, yPos, ParentView, pRadius, pRotation ) {
			resources = pRes;
			Initialize();
		}

		public MoonButton( Android.Content.Res.Resources pRes, float[] pPosition, Android.Views.View ParentView, float pRadius = 0, float pRotation = 0 ) : base( pPosition, ParentView, pRadius, pRotation ) {
			resources = pRes;
			Initialize();
		}

		// The text paint and the alignment are shared by every button, so they are not released here.
		public override void Dispose() {
			base.Dispose();
		}

		private void Initialize() {
			if ( textPaint == null ) {
				textPaint = new Paint {
					TextSize = Utilities.LoadedData.MoonTextSize,
					Color = Utilities.LoadedData.MoonTextColor
				};
				textPaint.SetTypeface( Utilities.StaticUtilities.TextFont ); }
			Transform = new Matrix();
			// Scaling first makes the bitmap a 2×radius square, for example 0.5 for radius 50 and
			// a width of 200. The rotation then turns it about the origin, and the translation
			// moves its top-left corner to the position minus the radius.
			Transform.SetScale( radius * 2 / bitmap.Width, radius * 2 / bitmap.Height );
			Transform.PostRotate( rotation );
			Transform.PostTranslate( position[0] - radius, position[1] - radius );
			// The title is hidden until a caller clears this flag.
			hidden = true;

			float xPos = position[0];
			if ( textAlign == Align.Right )
				xPos -= radius;
			else
				xPos += radius;

      using ( Rect bounds = new Rect() ) {
        textPaint.GetTextBounds( Title, 0, Title.Length, bounds );
        textPosition = new float[] { xPos, position[1] + (bounds.Height() / 2) };
      }
		}

		public override void Draw( Canvas canvas ) {
			base.Draw( canvas );
			if ( Transform != null ) {
				using ( Paint paint = new Paint() ) {
					if ( highlighted )
						canvas.DrawBitmap( highlightBitmap, Transform, paint );
					else
						canvas.DrawBitmap( bitmap, Transform, paint );
				}
				if ( !hidden ) {
          using ( Paint linePaint = new Paint( textPaint ) ) {
            linePaint.TextAlign = textAlign;
            float textHeight;
            using ( Rect bounds = new Rect() ) {
              textPaint.GetTextBounds( "|", 0, 1, bounds );
              textHeight = bounds.Height();
            }
            string[] lines = Title.Split( "\n" );
            float yPos = position[1] + ( radius * 0.7f ) - ( ( textHeight * 1.25F ) * lines.Length / 2 );
            foreach ( string line in lines ) {
              if ( Utilities.LoadedData.MoonTextShadow ) {
                linePaint.Color = shadowColor;
                // Each line is padded with one space on each side, and ContainsPoint measures the
                // same padded string.
                canvas.DrawText( " " + line + " ", textPosition[0] + ( shadowOffset[0] * textPaint.TextSize ), yPos + ( shadowOffset[1] * textPaint.TextSize ), linePaint );
              }
              linePaint.Color = Utilities.LoadedData.MoonTextColor;
              canvas.DrawText( " " + line + " ", textPosition[0], yPos, linePaint );
              yPos += textHeight * 1.25F;
            }
          }
				}
			} else if ( System.Diagnostics.Debugger.IsAttached )
				Console.WriteLine( "ERROR: Moon Button Transform is null" );
		}

		/// <summary>
		/// Disposes the previous shared bitmaps, which every instance draws.
		/// </summary>
		public static void LoadBitmaps( Bitmap pMoonBitmap, Bitmap pHighlightBitmap ) {
			bitmap?.Dispose();
			bitmap = pMoonBitmap;
			highlightBitmap?.Dispose();
			highlightBitmap = pHighlightBitmap;
		}

		/// <summary>
		/// Rebuilds the matrix in the same scale, rotate, translate order as Initialize, after
		/// disposing the old one.
		/// </summary>
		public override void setTransform( float xPos, float yPos, float pRadius ) {
			position = new float[] { xPos, yPos };
			radius = pRadius;
			Transform?.Dispose();
			Transform = new Matrix();
			Transform.SetScale( radius * 2 / bitmap.Width, radius * 2 / bitmap.Height );
			Transform.PostRotate( rotation );
			Transform.PostTranslate( position[0] - radius, position[1] - radius );
			float textX = position[0];
			if ( textAlign == Align.Right )
				textX = textX - radius;
			else
				textX = textX + radius;
			textPosition = new float[] { textX, position[1] };
		}

		public override bool ContainsPoint( float pX, float pY ) {
			// Converts the touch to coordinates relative to each line's origin, placed as Draw places
			// the lines, because GetTextBounds measures from the baseline at zero.
			using ( Rect bounds = new Rect() ) {
				textPaint.GetTextBounds( "|", 0, 1, bounds );
				float textHeight = bounds.Height();
				string[] lines = Title.Split( "\n" );
				float lineY = position[1] + ( radius * 0.7f ) - ( ( textHeight * 1.25F ) * lines.Length / 2 );
				foreach ( string line in lines ) {
					string drawn = " " + line + " ";
					// The result is relative to the line's baseline, where the text bounds have a
					// negative top.
					int yPos = Convert.ToInt32( pY - lineY );
					int xPos;
					if ( textAlign == Align.Left )
						xPos = Convert.ToInt32( pX - textPosition[0] );
					else
						xPos = Convert.ToInt32( pX - ( textPosition[0] - textPaint.MeasureText( drawn ) ) );

					textPaint.GetTextBounds( drawn, 0, drawn.Length, bounds );
					if ( bounds.Contains( xPos, yPos ) )
						return true;
					lineY += textHeight * 1.25F;
				}
			}

			// Reached only when no line's bounds contain the touch.
			return base.ContainsPoint( pX, pY );
		}

		/// <summary>
		/// Recomputes only the text x, keeping the centre's y.
		/// </summary>
		public void SetTextAlign( Align pAlign ) {
			textAlign = pAlign;
			float xPos = position[0];
			if ( textAlign == Align.Right )
				xPos = xPos - radius;
			else
				xPos = xPos + radius;
			textPosition = new float[] { xPos, position[1] };
		}
	}
}
