/*
 * Decodes a drawable resource into a bitmap on a background thread, shrunk toward a requested
 * size. The task holds the context weakly, so it does not keep the context alive. It first reads
 * only the image bounds, then picks a power-of-two sample size, then decodes the pixels.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Java.Lang;
using System;
 

namespace TemplateApp.Utilities
{
	class BitmapDecodeTask : AsyncTask<Java.Lang.Void, Java.Lang.Void, Android.Graphics.Bitmap>
	{
		private WeakReference<Android.Content.Context> mContextReference;
		private WeakReference<Android.Widget.ImageView> mImageViewReference;
		private int mResourceId;
		private int mRequiredWidth, mRequiredHeight;

		public BitmapDecodeTask(Context context, ImageView imageView, int resourceId, int width, int height) 
		{
			this.mContextReference = new WeakReference<Context>(context);
			this.mImageViewReference = new WeakReference<ImageView>(imageView);
			this.mResourceId = resourceId;
			this.mRequiredWidth = width;
			this.mRequiredHeight = height;
		}


		protected override Bitmap RunInBackground(params Java.Lang.Void[] @params)
		{
			// If the context has already been collected, nothing is decoded and null is returned.
			if(mContextReference.TryGetTarget(out Context context))
			{
				BitmapFactory.Options options = new BitmapFactory.Options();
				// This pass fills only OutWidth and OutHeight, without allocating pixels.
				options.InJustDecodeBounds = true;
				BitmapFactory.DecodeResource(context.Resources, this.mResourceId, options);
				options.InSampleSize = this.calculateInSampleSize(options);
				options.InJustDecodeBounds = false;

				return BitmapFactory.DecodeResource(context.Resources, this.mResourceId, options);
				
			}
			return null;
		}

		public int calculateInSampleSize(BitmapFactory.Options options)
		{
			int height = options.OutHeight;
			int width = options.OutWidth;
			int inSampleSize = 1;

			if (height > this.mRequiredHeight || width > this.mRequiredWidth)
			{
				int heightRatio = height / 2;
				int widthRatio = width / 2;

				// Example: a 2000x1000 image with a required size of 400x200 has halves of
				// 1000x500. The loop steps 1→2→4 and stops at 4, because 250 is not above 400.
				while(heightRatio / inSampleSize > this.mRequiredHeight && widthRatio / inSampleSize > this.mRequiredWidth)
				{
					inSampleSize *= 2;
				}
			}

			return inSampleSize;
		}

	}
}
