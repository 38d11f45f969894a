/*
 * Supplies the rows of a drawer list from a list of strings, giving each row a background colour
 * from a gradient list built once, with one colour per item. Each row's text is uppercased and
 * drawn in the shared gradient text colour. When the border setting is on, the row container gets
 * a black background and padding that is thicker at the list's top and bottom, so the coloured
 * text views look framed.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using TemplateApp.Utilities;
using APP = Android.App;

namespace TemplateApp.Adapters
{
    public class LeftDrawerAdapter : BaseAdapter<string>
    {
        /// <summary>
        /// Fixed at true, so every option is shown in upper case.
        /// </summary>
        private readonly bool SHOW_OPTIONS_IN_ALL_CAPS = true;
        private readonly List<string> _items;
        private readonly APP.Activity _context;
        private readonly Typeface _font;
        private readonly List<Color> _colors;

        public LeftDrawerAdapter(APP.Activity pContext, Typeface pFont, List<string> pItems)
        {
            _context = pContext;
            _font = pFont;
            _items = pItems;
            // The colour list is sized to the item count at construction, and GetView indexes it
            // by the same position as the item.
            _colors = StaticUtilities.GenerateGradientList(_items.Count);
        }

        /// <summary>
        /// An item's ID is its position.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override string this[int position] => _items[position];

        public override int Count => _items?.Count ?? 0;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = convertView;
            // Padding and border are set for the row's position each time, so a recycled row takes
            // the edge padding of its new position.
            if (row == null)
            {
                row = _context.LayoutInflater.Inflate(Resource.Layout.left_drawer_item, null).AdjustForScreen();
            }

            if(LoadedData.ShowBorderAroundGradient)
            {
                int leftPadding = Convert.ToInt32(2 * LoadedData.ScaleAdjustmentRatio * APP.Application.Context.Resources.DisplayMetrics.Density);
                // Top padding is 4 units on the first row and 2 elsewhere, and bottom padding is 4
                // on the last row, so the 2 + 2 gap between neighbours matches the 4 at each end.
                // Units are scaled by the ratio and the screen density; for example, ratio 1.0 at
                // density 2.0 gives 4 px and 8 px.
                int topPadding = Convert.ToInt32((position > 0 ? 2 : 4) * LoadedData.ScaleAdjustmentRatio * APP.Application.Context.Resources.DisplayMetrics.Density);
                int rightPadding = Convert.ToInt32(2 * LoadedData.ScaleAdjustmentRatio * APP.Application.Context.Resources.DisplayMetrics.Density);
                int bottomPadding = Convert.ToInt32((position < _items.Count - 1 ? 2 : 4) * LoadedData.ScaleAdjustmentRatio * APP.Application.Context.Resources.DisplayMetrics.Density);
                row.FindViewById(Resource.Id.left_drawer_item).SetPadding(leftPadding, topPadding, rightPadding, bottomPadding);
                row.FindViewById(Resource.Id.left_drawer_item).SetBackgroundColor(Color.Black);
            }

            // Requests a redraw after the padding and background changes above.
            row.Invalidate();

            TextView textView = (TextView)row.FindViewById(Resource.Id.TextView);
            string contentText = _items[position];
            if (SHOW_OPTIONS_IN_ALL_CAPS)
            {
                // ToUpper follows the current culture's casing rules.
                contentText = contentText.ToUpper();
            }
            textView.Text = contentText;
            textView.SetBackgroundColor(_colors[position]);

            textView.SetTextColor(LoadedData.GradientTextColor);
            return row;
        }
    }
}
