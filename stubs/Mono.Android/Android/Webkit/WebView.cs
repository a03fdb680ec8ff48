// Stand-in for Mono.Android (Android host): WebView. It renders nothing; LoadUrl records the address and tells the
// client the page started and finished (on the main looper), as a loaded page would.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }

        public bool DomStorageEnabled { get; set; }

        public bool BuiltInZoomControls { get; set; }

        public bool LoadWithOverviewMode { get; set; }

        public bool UseWideViewPort { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;

        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }
    }

    public class WebView : FrameLayout
    {
        private readonly List<string> _history = new List<string>();
        private WebViewClient _client;

        public WebView(Context context) : this(context, null)
        {
        }

        public WebView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        public string Url { get; private set; }

        public bool CanGoBack() => _history.Count > 1;

        public void SetWebViewClient(WebViewClient client) => _client = client;

        public void LoadUrl(string url)
        {
            _history.Add(url);
            Show(url);
        }

        /// <summary>
        /// The encoding argument is ignored. Android marks the data URL with ;base64 when the
        /// encoding is base64, and this stub never does.
        /// </summary>
        public void LoadData(string data, string mimeType, string encoding) => LoadUrl("data:" + mimeType + "," + data);

        public void GoBack()
        {
            if (!CanGoBack())
                return;
            _history.RemoveAt(_history.Count - 1);
            Show(_history[_history.Count - 1]);
        }

        /// <summary>A link tapped in the page: the client may take it (ShouldOverrideUrlLoading), else the page loads.</summary>
        public void FollowLink(string url)
        {
            if (_client?.ShouldOverrideUrlLoading(this, url) == true)
                return;
            LoadUrl(url);
        }

        private void Show(string url)
        {
            Url = url;
            var client = _client;
            Post(() =>
            {
                client?.OnPageStarted(this, url, null);
                client?.OnPageFinished(this, url);
            });
        }
    }
}
