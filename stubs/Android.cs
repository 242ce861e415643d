// Stand-in for Xamarin.Android, AndroidX, Google Play services, Xamarin.Forms and ZXing.Net.Mobile.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common.Apis;
using Android.OS;
using MetadataExtractor;
using MetadataExtractor.Formats.Exif;
using SkiaSharp;

namespace Android.App
{
    public class ActivityAttribute : Attribute
    {
        public string Label, Icon, Theme;
        public bool MainLauncher;
        public ConfigChanges ConfigurationChanges;
        public ScreenOrientation ScreenOrientation;
    }

    public enum Result { Canceled, Ok = -1 }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        public readonly Views.Window Window = new();
        public Application Application => (Application)Application.Context;
        /// <summary>
        /// Empty here, unlike Android, which applies the theme resource.
        /// </summary>
        public void SetTheme(int resid) { }
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
        public virtual void OnBackPressed() { }
        /// <summary>
        /// Creates the activity and runs OnCreate at once, whereas Android starts activities
        /// asynchronously.
        /// </summary>
        public void StartActivity(Type type) => Device.Launch(type);
        /// <summary>
        /// Unlike Android, no camera app starts: the intent is only recorded and printed, and the
        /// result arrives later through Device with a null data intent.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode) { Device.Started = intent; Device.OnResult = resultCode => OnActivityResult(requestCode, resultCode, null); Device.Show("started " + intent.Action); }
        internal void Create() => OnCreate(null);
    }

    public class AlertDialog
    {
        string title, message;
        readonly Dictionary<string, EventHandler> buttons = new();
        public void SetTitle(string title) => this.title = title;
        public void SetMessage(string message) => this.message = message;
        /// <summary>
        /// Buttons are keyed by their text, not by position as in Android, so two buttons with the
        /// same text replace each other.
        /// </summary>
        public void SetButton(string text, EventHandler handler) => buttons[text] = handler;
        public void SetButton2(string text, EventHandler handler) => buttons[text] = handler;
        public void Show() { Device.Press = text => buttons[text](this, EventArgs.Empty); Device.Show("dialog " + title + ": " + message + string.Concat(buttons.Keys.Select(text => " [" + text + "]"))); }

        public class Builder
        {
            public Builder(Context context) { }
            public AlertDialog Create() => new();
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string LocationService = "location";
        /// <summary>
        /// Only the location service exists here, and any other name gives null, while Android
        /// returns the matching system service.
        /// </summary>
        public object GetSystemService(string name) => name == LocationService ? new Locations.LocationManager() : null;
    }

    public class Intent(string action)
    {
        public readonly string Action = action;
        internal readonly Dictionary<string, object> Extras = new();
        public void PutExtra(string name, object value) => Extras[name] = value;
    }
}

namespace Android.Content.PM
{
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }
    public enum ScreenOrientation { Portrait = 1 }
    public enum Permission { Denied = -1, Granted }
}

namespace Android.OS
{
    public class Bundle { }

    public static class StrictMode
    {
        public static void SetVmPolicy(VmPolicy policy) { }
        public class VmPolicy
        {
            public class Builder
            {
                public VmPolicy Build() => new();
            }
        }
    }

    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";
        /// <summary>
        /// Points to a folder under the system temp path instead of shared external storage.
        /// </summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new(Path.Combine(Path.GetTempPath(), "GPSPlayGame-storage", type));
    }

    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;
        /// <summary>
        /// Only sets Device.Killed and prints, while Android ends the process.
        /// </summary>
        public static void KillProcess(int pid) { Device.Killed = true; Device.Show("killed " + pid); }
    }
}

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags { KeepScreenOn = 128, Fullscreen = 1024, TurnScreenOn = 2097152 }

    public class Window
    {
        public WindowManagerFlags Flags;
        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
    }
}

namespace Android.Graphics
{
    public class Bitmap(SKBitmap image) : IDisposable
    {
        readonly SKBitmap pixels = image;
        public int Width => pixels.Width;
        public int Height => pixels.Height;
        /// <summary>
        /// The filter argument is ignored, and linear sampling is always used, while Android picks
        /// filtering from it.
        /// </summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new(src.pixels.Resize(new SKImageInfo(dstWidth, dstHeight), new SKSamplingOptions(SKFilterMode.Linear)));
        public bool Compress(CompressFormat format, int quality, Stream stream) => pixels.Encode(stream, (SKEncodedImageFormat)format, quality);
        public void Dispose() => pixels.Dispose();
        public enum CompressFormat { Jpeg = (int)SKEncodedImageFormat.Jpeg }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeFile(string pathName) => SKBitmap.Decode(pathName) is SKBitmap image ? new(image) : null;
    }
}

namespace Android.Media
{
    public class ExifInterface(string filename)
    {
        public const string TagOrientation = "Orientation";
        readonly ExifIfd0Directory exif = ImageMetadataReader.ReadMetadata(filename).OfType<ExifIfd0Directory>().FirstOrDefault();
        public string GetAttribute(string tag) => exif?.Tags.FirstOrDefault(t => t.Name == tag) is Tag t ? exif.GetObject(t.Type)?.ToString() : null;
    }
}

namespace Android.Net
{
    public class Uri
    {
        public string Path;
        public static Uri FromFile(Java.IO.File file) => new() { Path = file.AbsolutePath };
    }
}

namespace Android.Locations
{
    public class Location
    {
        public double Latitude, Longitude;
    }

    public class LocationManager
    {
        public const string GpsProvider = "gps";
        public bool IsProviderEnabled(string provider) => provider == GpsProvider && Device.Gps;
    }
}

namespace Android.Webkit
{
    public interface IValueCallback
    {
        void OnReceiveValue(object value);
    }

    public class JavascriptInterfaceAttribute : Attribute { }

    public class WebSettings
    {
        public bool JavaScriptEnabled;
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;
        public class FileChooserParams { }
    }

    public class WebView : IValueCallback
    {
        internal readonly Dictionary<string, object> Interfaces = new();
        internal WebChromeClient ChromeClient;
        public WebView(Context context) { Device.WebView = this; }
        public readonly WebSettings Settings = new();
        public void SetWebChromeClient(WebChromeClient client) => ChromeClient = client;
        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) => Interfaces[interfaceName] = obj;
        public void LoadUrl(string url) => Device.Show("load " + url);
        /// <summary>
        /// The script is only printed and never run, and the result callback is ignored.
        /// </summary>
        public void EvaluateJavascript(string script, IValueCallback resultCallback) => Device.Show("js " + script);
        public void OnReceiveValue(object value) => Device.Show("chosen" + string.Concat(((Net.Uri[])value).Select(uri => " file://" + uri.Path)));
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";
    }
}

namespace Android.Manifest
{
    public static class Permission
    {
        public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
        public const string Camera = "android.permission.CAMERA";
        public const string RecordAudio = "android.permission.RECORD_AUDIO";
        public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}

namespace Android.Content.Res { }
namespace Android.Hardware.Camera2 { }
namespace Android.Service.Wallpaper { }
namespace Android.Util { }
namespace Java.Util { }

namespace Java.Lang
{
    public class Object { }
}

namespace Java.IO
{
    public class File(string path)
    {
        public readonly string AbsolutePath = Path.GetFullPath(path);
        public File(File parent, string child) : this(Path.Combine(parent.AbsolutePath, child)) { }
        public bool Exists() => Path.Exists(AbsolutePath);
        /// <summary>
        /// Returns true even when the directory already existed, unlike Java, where mkdirs then
        /// returns false.
        /// </summary>
        public bool Mkdirs() => System.IO.Directory.CreateDirectory(AbsolutePath).Exists;
    }
}

namespace Java.Interop
{
    public class ExportAttribute(string name) : Attribute
    {
        public readonly string Name = name;
    }
}

namespace AndroidX.Core.Content
{
    public class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) => Device.Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
    }
}

namespace AndroidX.Core.App
{
    public class ActivityCompat : Content.ContextCompat
    {
        /// <summary>
        /// Unlike Android, which asks about each permission separately, one grant or deny answer
        /// applies to every permission in the request, and the result callback runs synchronously
        /// when Device reads that answer.
        /// </summary>
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
        {
            Device.Answer = grant => { if (grant) Device.Granted.UnionWith(permissions); activity.OnRequestPermissionsResult(requestCode, permissions, Array.ConvertAll(permissions, permission => CheckSelfPermission(activity, permission))); };
            Array.ForEach(permissions, permission => Device.Show("asked " + permission));
        }
        public interface IOnRequestPermissionsResultCallback { }
    }
}

namespace Android.Gms.Common
{
    public class ConnectionResult { }
}

namespace Android.Gms.Common.Apis
{
    public static class ResultCallback { }

    public class GoogleApiClient
    {
        IConnectionCallbacks callbacks;
        public bool IsConnected;
        /// <summary>
        /// Connects at once and calls OnConnected synchronously with a null bundle, whereas Google
        /// Play services connects asynchronously. The failure listener is never used.
        /// </summary>
        public void Connect() { IsConnected = true; callbacks.OnConnected(null); }

        public interface IConnectionCallbacks
        {
            void OnConnected(Bundle connectionHint);
        }

        public interface IOnConnectionFailedListener { }

        public class Builder
        {
            readonly GoogleApiClient client = new();
            public Builder(Context context, IConnectionCallbacks connectedListener, IOnConnectionFailedListener connectionFailedListener) { client.callbacks = connectedListener; }
            public Builder AddApi(object api) => this;
            public GoogleApiClient Build() => client;
        }
    }
}

namespace Android.Gms.Location
{
    public interface ILocationListener
    {
        void OnLocationChanged(Locations.Location location);
    }

    public class LocationRequest
    {
        public const int PriorityHighAccuracy = 100;
        public int Priority;
        public long Interval, FastestInterval;
        public static LocationRequest Create() => new();
        public void SetPriority(int priority) => Priority = priority;
        public void SetInterval(long millis) => Interval = millis;
        public void SetFastestInterval(long millis) => FastestInterval = millis;
    }

    public static class LocationServices
    {
        public static readonly object API = new();

        public static class FusedLocationApi
        {
            public static readonly Dictionary<ILocationListener, LocationRequest> Requests = new();
            /// <summary>
            /// Only stores the request for each listener. Fixes arrive only when Device reads a fix
            /// line.
            /// </summary>
            public static void RequestLocationUpdates(GoogleApiClient client, LocationRequest request, ILocationListener listener) => Requests[listener] = request;
            public static void RemoveLocationUpdates(GoogleApiClient client, ILocationListener listener) => Requests.Remove(listener);
        }
    }
}

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle) { }
    }

    public class Application
    {
        public ContentPage MainPage;
    }

    public class ContentPage
    {
        public View Content;
    }

    public class View { }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class ExportRendererAttribute(Type handler, Type target) : Attribute
    {
        public readonly Type Handler = handler, Target = target;
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsApplicationActivity : global::Android.App.Activity
    {
        public void LoadApplication(Application application)
        {
            var view = application.MainPage.Content;
            // Unlike Xamarin.Forms, which builds the whole page, this renders only the page
            // Content, through the renderer exported for its exact type.
            var export = application.GetType().Assembly.GetCustomAttributes<ExportRendererAttribute>().First(e => e.Handler == view.GetType());
            ((dynamic)Activator.CreateInstance(export.Target, this)).SetElement(view);
        }
    }

    public record ElementChangedEventArgs<TElement>(TElement NewElement);

    public class ViewRenderer<TView, TNativeView>(Context context) where TView : View
    {
        public readonly Context Context = context;
        public TNativeView Control;
        protected void SetNativeControl(TNativeView control) => Control = control;
        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) { }
        /// <summary>
        /// The event args carry only the new element, with no old element as Xamarin.Forms
        /// provides.
        /// </summary>
        public void SetElement(View element) => OnElementChanged(new ElementChangedEventArgs<TView>((TView)element));
    }
}

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        public static void Initialize(Android.App.Application app) { }
    }
}
