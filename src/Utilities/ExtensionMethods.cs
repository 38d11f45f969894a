/*
 * Extension helpers for an Android app. They convert a date to Unix milliseconds, load images into
 * an ImageView through Picasso, check and format strings of digits, read DataRow values, and scale
 * a whole view tree by LoadedData.ScaleAdjustmentRatio. The three Apply*Image methods only build a
 * URL from SharedClient._imageUrl, a folder and a file name. They then pass it to ApplyImageAsync,
 * which decides the placeholder, error image, caching and resizing. AdjustForScreen changes the
 * views it visits in place, so calling it twice on the same tree scales every size twice.
 */
using Android.Content;
using Android.Provider;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Square.Picasso;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TemplateApp.WebClients;

namespace TemplateApp.Utilities
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Subtracts the Unix epoch built on the next line and returns the gap as fractional
        /// milliseconds. For example, a value exactly one day after the epoch returns 86,400,000.
        /// Values before the epoch come back negative.
        /// </summary>
        public static double GetUnixEpochMilliseconds(this DateTime dt)
        {
            var epoch = new DateTime(1970, 01, 01);
            return (dt - epoch).TotalMilliseconds;
        }
        public static void ApplyImageFromResource(this ImageView iv, int resourceId)
        {
            iv.SetImageResource(resourceId);
        }
        /// <summary>
        /// The URL is _imageUrl, then "Images/", then fileName, joined with no separator added. A
        /// fileName of "a.png" therefore loads _imageUrl + "Images/a.png". Passing width and height
        /// as -1 keeps the image at its natural size.
        /// </summary>
        public static void ApplyWebImage(this ImageView iv, string fileName, bool cache = true, int width = -1, int height = -1)
        {
            string messageUri = SharedClient._imageUrl + "Images/" + fileName;
            iv.ApplyImageAsync(messageUri, cache, width, height);
        }
        /// <summary>
        /// Works the same as ApplyWebImage but reads from the "CRMDocuments/" folder. Here cache
        /// has no default, so every caller must choose it.
        /// </summary>
        public static void ApplyCrmDocumentImage(this ImageView iv, string fileName, bool cache, int width = -1, int height = -1)
        {
            string messageUri = SharedClient._imageUrl + "CRMDocuments/" + fileName;
            iv.ApplyImageAsync(messageUri, cache, width, height);
        }
        public static void ApplyLoyaltyPromoImage(this ImageView iv, string fileName, bool cache = true, int width = -1, int height = -1)
        {
            string messageUri = SharedClient._imageUrl + "LoyaltyPromoImages/" + fileName;
            iv.ApplyImageAsync(messageUri, cache, width, height);
        }
        /// <summary>
        /// The placeholder drawable shows while the download runs, and the error drawable replaces
        /// it if the load fails. When cache is false, the network and memory caches are neither
        /// read nor written, so each call fetches the image again. Resize applies only when both
        /// sizes are positive. Into starts the load and returns at once; the image arrives later.
        /// </summary>
        public static void ApplyImageAsync(this ImageView iv, string messageUri, bool cache, int width, int height)
        {
            RequestCreator rc = Picasso.Get().Load(messageUri).Placeholder(Resource.Drawable.no_image_icon_6).Error(Resource.Drawable.offre_1);
            if (cache == false)
                rc = rc.NetworkPolicy(NetworkPolicy.NoCache, NetworkPolicy.NoStore).MemoryPolicy(MemoryPolicy.NoCache, MemoryPolicy.NoStore);
            if (width > 0 && height > 0)
            {
                rc = rc.Resize(width, height);
            }
            rc.Into(iv);
        }
        /// <summary>
        /// Returns true only when every character passes char.IsDigit, which also accepts non-Latin
        /// decimal digits. "123" passes, while "-1", "1.5", " 1" and empty or null all return
        /// false.
        /// </summary>
        public static bool IsNumeric(this string s)
        {
            if (string.IsNullOrEmpty(s))
                return false;

            bool result = true; // assume we're innocent until proven guilty
            foreach (char c in s.ToCharArray())
            {
                result &= char.IsDigit(c); // see if each character is a digit
            }
            return result;
        }

        /// <summary>
        /// Returns "" for a DBNull value and for any exception while reading, such as a missing
        /// column or a null row. A caller therefore cannot tell an absent column from an empty
        /// value.
        /// </summary>
        public static string GetValueAsString(this DataRow row, string keyName)
        {
            string output = "";
            try
            {
                if (row[keyName] != System.DBNull.Value)
                {
                    output = row[keyName].ToString();
                }
            }
            catch { }
            return output;
        }
        /// <summary>
        /// Walks the tree depth first with an explicit stack, so deep layouts need no recursion.
        /// Each view gets its padding, any positive fixed width or height, and its margins
        /// multiplied by the ratio. The negative match-parent and wrap-content codes are left
        /// alone. Example: at a ratio of 1.5, a width of 20 becomes 30. Convert.ToInt32 rounds
        /// halves to even, so 2.5 becomes 2.
        /// </summary>
        public static View AdjustForScreen(this View root)
        {
            Stack<View> views = new Stack<View>();
            views.Push(root);
            while (views.Count > 0)
            {
                View curr = views.Pop();
                //padding needs to be adjusted for control scale to work correctly
                curr.SetPadding(Convert.ToInt32(curr.PaddingLeft * LoadedData.ScaleAdjustmentRatio), Convert.ToInt32(curr.PaddingTop * LoadedData.ScaleAdjustmentRatio), Convert.ToInt32(curr.PaddingRight * LoadedData.ScaleAdjustmentRatio), Convert.ToInt32(curr.PaddingBottom * LoadedData.ScaleAdjustmentRatio));
                if (curr.LayoutParameters != null)
                {
                    if (curr.LayoutParameters.Width > 0)
                    {
                        curr.LayoutParameters.Width = Convert.ToInt32(curr.LayoutParameters.Width * LoadedData.ScaleAdjustmentRatio);
                    }
                    if (curr.LayoutParameters.Height > 0)
                    {
                        curr.LayoutParameters.Height = Convert.ToInt32(curr.LayoutParameters.Height * LoadedData.ScaleAdjustmentRatio);
                    }
                    if (curr.LayoutParameters is ViewGroup.MarginLayoutParams margins)
                    {
                        margins.SetMargins(Convert.ToInt32(margins.LeftMargin * LoadedData.ScaleAdjustmentRatio), Convert.ToInt32(margins.TopMargin * LoadedData.ScaleAdjustmentRatio), Convert.ToInt32(margins.RightMargin * LoadedData.ScaleAdjustmentRatio), Convert.ToInt32(margins.BottomMargin * LoadedData.ScaleAdjustmentRatio));
                    }
                }
                if (curr is TextView tv)
                {
                    // TextSize is in pixels; divided by density it is set back in dp, so the text
                    // is scaled by the ratio alone. For example, 48px at ratio 1.5 and density 3
                    // becomes 72px.
                    tv.SetTextSize(ComplexUnitType.Dip, tv.TextSize * LoadedData.ScaleAdjustmentRatio / Android.App.Application.Context.Resources.DisplayMetrics.Density);
                }
                // Pushing every child means each view in the tree is visited exactly once.
                // Siblings come off the stack in reverse order, which does not matter because each
                // view is scaled on its own.
                if (curr is ViewGroup group)
                {
                    for (int i = 0; i < group.ChildCount; i++)
                    {
                        views.Push(group.GetChildAt(i));
                    }
                }
            }
            // Returns the same root so a call can be chained straight after inflating a layout.
            return root;
        }
        /// <summary>
        /// "5551234567" becomes "(555) 123-4567", "1234567" becomes "123-4567", and "15551234567"
        /// becomes "+1-555-123-4567". Any other length comes back unchanged. The characters are not
        /// checked to be digits.
        /// </summary>
        public static string FormatAsPhoneNumber(this string input)
        {
            if (input != null)
            {
                string phoneNumber = input;
                if (input.Length == 10)
                {
                    phoneNumber = "(" + input.Substring(0, 3) + ") " + input.Substring(3, 3) + "-" + input.Substring(6, 4);
                }
                else if (input.Length == 7)
                {
                    phoneNumber = input.Substring(0, 3) + "-" + input.Substring(3, 4);
                }
                else if (input.Length == 11)
                {
                    phoneNumber = string.Format("+{0}-{1}-{2}-{3}", input[0], input.Substring(1, 3), input.Substring(4, 3), input.Substring(7, 4));
                }
                return phoneNumber;
            }
            // A null input yields an empty string instead of throwing.
            return "";
        }
        /// <summary>
        /// Keeps only the characters that pass char.IsDigit, so "(555) 123-4567" gives
        /// "5551234567". A null input throws, because Where needs a source.
        /// </summary>
        public static string GetNumbers(this string input)
        {
            return new string(input.Where(c => char.IsDigit(c)).ToArray());
        }
    }
}
