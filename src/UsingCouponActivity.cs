/*
 * Shows a coupon's barcode, passed as JSON in the "coupon" extra, with a countdown that hides the
 * barcode when the coupon's timeout runs out. The window is marked secure. When a device_id is
 * stored, the coupon use is reported to the server with the account, device and promotion ids. The
 * timer holds the timer text and the barcode layout, which is why OnDestroy cancels a countdown
 * that is still running.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using System;
using TemplateApp.Classes;
using TemplateApp.Models;
using TemplateApp.SqliteRepositories;
using TemplateApp.Utilities;
using TemplateApp.WebClients;

namespace TemplateApp
{
    [Activity(Label = "Coupon In Use", Theme = "@style/AppTheme", ParentActivity = typeof(DealsCouponsActivity), ScreenOrientation = ScreenOrientation.Portrait)]
    public class UsingCouponActivity : PatronPointsActivity
    {
        private Coupon coupon;
        Android.Graphics.Bitmap barcodeBitmap;
        CouponTimer timer;

        private class CouponTimer : CountDownTimer
        {
            public TextView timerTextView { get; set; }
            public LinearLayout barcodeLayout { get; set; }
            public bool finished { get; private set; }

            public CouponTimer(int millisInFuture, long countDownInterval) : base(millisInFuture, countDownInterval) { }
            public override void OnTick(long millisUntilFinished)
            {
                // Whole seconds left, by integer division: 125,400 ms gives 125 s, shown as 2:05
                // (125 / 60 = 2 and 125 % 60 = 5, padded to two digits).
                var tsSeconds = millisUntilFinished / 1000;

                timerTextView.Text = $"{Convert.ToInt32(Math.Floor((float)(tsSeconds / 60))).ToString()}:{(tsSeconds % 60).ToString("00")}";
                timerTextView.Invalidate();
            }

            public override void OnFinish()
            {
                timerTextView.Text = "0:00";
                timerTextView.Invalidate();
                // At zero the barcode layout is hidden, so the code can no longer be shown from
                // this screen.
                barcodeLayout.Visibility = Android.Views.ViewStates.Gone;
                finished = true;
                this.Dispose();
            }
        }

        protected override void OnDestroy()
        {
            // A countdown still running stops with the screen, so it no longer holds the views. A
            // finished one has already disposed itself.
            if (timer != null && !timer.finished) timer.Cancel();
            barcodeBitmap?.Dispose();
            base.OnDestroy();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Set before the content is shown; FLAG_SECURE keeps the window out of screenshots and
            // off non-secure displays.
            Window.AddFlags(Android.Views.WindowManagerFlags.Secure);
            base.OnCreate(savedInstanceState);

            string json = Intent.GetStringExtra("coupon");
            coupon = JsonConvert.DeserializeObject<Coupon>(json);
            // Create your application here
            SetContentView(Resource.Layout.coupon_barcode);

            ImageView imageView = FindViewById<ImageView>(Resource.Id.Coupon_BarcodeImage);

            barcodeBitmap?.Dispose();
            // The bitmap comes back through the out parameter, so OnDestroy can dispose it.
            StaticUtilities.ApplyBarcodeToImageView(ref imageView, coupon.PLUCode, out barcodeBitmap);

            FindViewById<TextView>(Resource.Id.Coupon_BarcodeText).Text = coupon.PLUCode;
            FindViewById<TextView>(Resource.Id.Planet_PromoTitle).Text = coupon.PromoTitle;
            FindViewById<TextView>(Resource.Id.Planet_PromoTitle).SetTextColor(LoadedData.TextColorOverBackground);
            FindViewById<TextView>(Resource.Id.Coupon_PresentTitle).SetTextColor(LoadedData.TextColorOverBackground);
            FindViewById<TextView>(Resource.Id.Coupon_UseTitle).SetTextColor(LoadedData.TextColorOverBackground);
            FindViewById<TextView>(Resource.Id.Coupon_TimerText).SetTextColor(LoadedData.TextColorOverBackground);
            FindViewById<TextView>(Resource.Id.Coupon_PresentTitle).SetTextColor(LoadedData.TextColorOverBackground);

            Title = "Coupon In Use";

            int couponTime;
            try
            {
                // Converts minutes to milliseconds: 5 minutes gives 300,000. If this throws, or
                // the result is zero, the timer runs for Int32.MaxValue ms, about 24.8 days.
                couponTime = (coupon.TimeoutMinutes) * 60 * 1000; //ms timeout minutes
            }
            catch
            {
                couponTime = Int32.MaxValue;
            }
            if (couponTime == 0) couponTime = Int32.MaxValue;

            timer = new CouponTimer(couponTime, 1000)
            {
                timerTextView = FindViewById<TextView>(Resource.Id.Coupon_TimerText),
                barcodeLayout = FindViewById<LinearLayout>(Resource.Id.Coupon_BarcodeLayout)
            };
            timer.Start();

            // Set up the menu drawer
            StaticUtilities.SetUpSubActivity(this, NavigateUpEventHandler, null);

            // Use is reported only when a device_id is stored; the value is then read again and
            // parsed as an integer.
            if (DeviceSpecRepository.TryGetDeviceSpecValue("device_id", out var val))
            {
                var deviceId = Convert.ToInt32(DeviceSpecRepository.ReadDeviceSpecByKeyName("device_id").KeyValue);
                SharedClient.UseCoupon(new PromotionInteraction
                {
                    account_id = StaticUtilities.StaticAccountIdInt,
                    device_id = deviceId,
                    promotion_id = coupon.PromoId
                });
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Takes care of nav pane button if hit from sub nested activity
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // Home also sets DealsCouponsActivity.initialBody to "coupons" before closing; a
                // back press does not.
                DealsCouponsActivity.initialBody = "coupons";
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
        public override void OnBackPressed()
        {
            StaticUtilities.InSubMenu = false;
            base.OnBackPressed();
        }
    }
}
