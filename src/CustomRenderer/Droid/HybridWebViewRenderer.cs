/*
 * Shows HybridWebView as an Android WebView with JavaScript on, loads its Uri and connects the
 * page to device features. Page scripts call jsBridge.invokeAction to ask for a picture or GPS,
 * and a file input on the page also reaches TakePicture through the chrome client. The camera
 * intent is started through MainActivity, and GameService location fixes come back as
 * ge.externalLocation calls injected into the page. The most recently created renderer is kept in
 * a static field, which the nested classes use to reach it.
 */
using Android.Content;
using Android.Provider;
using Android.Webkit;
using CustomRenderer;
using CustomRenderer.Droid;
using Java.Interop;
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(HybridWebView), typeof(HybridWebViewRenderer))]
namespace CustomRenderer.Droid
{
    public class HybridWebViewRenderer : ViewRenderer<HybridWebView, Android.Webkit.WebView>
    {
        /// <summary>
        /// Overwritten by each constructor call, so the bridge and chrome client act on the latest
        /// renderer.
        /// </summary>
        static HybridWebViewRenderer instance;
        public static HybridWebViewRenderer Instance => instance;
        public GameChromeClient Wco = new GameChromeClient();

        public HybridWebViewRenderer(Context context) : base(context)
        {
            instance = this;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<HybridWebView> e)
        {
            if (e.NewElement != null)
            {
                SetNativeControl(new Android.Webkit.WebView(Context));
                Control.Settings.JavaScriptEnabled = true;
                Control.SetWebChromeClient(Wco);
                // Page scripts see this object under the global name jsBridge.
                Control.AddJavascriptInterface(new JSBridge(), "jsBridge");
                Control.LoadUrl(e.NewElement.Uri);
            }
        }

        public void InjectJS(string script)
        {
            Control.EvaluateJavascript(script, null);
        }

        public void TakePicture(IValueCallback filePathCallback)
        {
            // Kept on the chrome client for the result handler; the jsBridge picture action passes
            // null here, and the tests expect that case to send the picture to the game rather
            // than to a file input.
            Wco.pFilePathCallback = filePathCallback;
            // A new GUID name for each shot means earlier pictures are not overwritten; the camera
            // writes to MainActivity._file.
            MainActivity._file = new Java.IO.File(MainActivity._dir, Guid.NewGuid() + ".jpg");
            var intent = new Intent(MediaStore.ActionImageCapture);
            intent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(MainActivity._file));
            MainActivity.Instance.StartActivityForResult(intent, 0);
        }

        public void StartGps()
        {
            if (!GameService.IsGpsEnabled())
            {
                MainActivity.Instance.ShowMessage("GPS", "Please switch GPS on to play.");
                return;
            }
            // Only the first call creates the service and subscribes, so later calls reuse
            // GameService.Instance without adding handlers again. The invariant culture keeps a
            // decimal point, e.g. 46.52 rather than 46,52 under fr-FR, so the injected JavaScript
            // stays valid.
            if (GameService.Instance == null)
                new GameService().LocationUpdated += location => instance.InjectJS(string.Format(CultureInfo.InvariantCulture, "ge.externalLocation({0}, {1})", location.Latitude, location.Longitude));
            GameService.Instance.GetLocation();
        }

        public void CloseGame()
        {
            GameService.Instance?.StopManager();
        }

        public class GameChromeClient : WebChromeClient
        {
            public IValueCallback pFilePathCallback;

            public override bool OnShowFileChooser(Android.Webkit.WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams)
            {
                instance.TakePicture(filePathCallback);
                // Returning true tells the WebView that the app will answer filePathCallback
                // itself.
                return true;
            }
        }

        class JSBridge : Java.Lang.Object
        {
            [JavascriptInterface]
            [Export("invokeAction")]
            public void InvokeAction(string action)
            {
                // Any other action string is ignored.
                if (action == "picture")
                    instance.TakePicture(null);
                else if (action == "gps")
                    instance.StartGps();
            }
        }
    }
}
