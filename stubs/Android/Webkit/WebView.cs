// Stand-in for the Android platform: Android.Webkit.WebView (records the URLs it is asked to load).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Android.Webkit
{
    /// <summary>
    /// Shows web pages; here it keeps the URL it was asked to load.
    /// </summary>
    public class WebView : FrameLayout
    {
        public WebView(Context context)
            : base(context)
        {
        }

        public WebView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public WebView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public string Url { get; private set; }

        /// <summary>Stand-in only: every URL loaded, in order.</summary>
        public IList<string> LoadedUrls { get; } = new List<string>();

        public WebViewClient WebViewClient { get; private set; }

        public WebSettings Settings { get; } = new WebSettings();

        public void SetWebViewClient(WebViewClient client)
        {
            WebViewClient = client;
        }

        public void LoadUrl(string url)
        {
            Url = url;
            LoadedUrls.Add(url);
            WebViewClient?.OnPageStarted(this, url, null);
            WebViewClient?.OnPageFinished(this, url);
        }

        public void LoadData(string data, string mimeType, string encoding)
        {
            Url = "data:" + mimeType;
            LoadedUrls.Add(Url);
        }

        public bool CanGoBack()
        {
            return LoadedUrls.Count > 1;
        }

        public void GoBack()
        {
            if (LoadedUrls.Count > 1)
            {
                LoadedUrls.RemoveAt(LoadedUrls.Count - 1);
                Url = LoadedUrls[LoadedUrls.Count - 1];
            }
        }
    }

    /// <summary>
    /// Gets told about page loads of a WebView.
    /// </summary>
    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        public virtual bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            return false;
        }
    }

    /// <summary>
    /// Settings of a WebView.
    /// </summary>
    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }

        public bool DomStorageEnabled { get; set; }

        public bool BuiltInZoomControls { get; set; }

        public bool LoadWithOverviewMode { get; set; }

        public bool UseWideViewPort { get; set; }
    }
}
