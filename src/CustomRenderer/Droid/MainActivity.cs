/*
 * Hosts the Xamarin.Forms app as the launcher activity and prepares a GameCamera folder under
 * public Pictures at start-up. Permissions are requested one at a time, and each grant re-runs the
 * chain to ask for the next one. Camera results come back through OnActivityResult. There they
 * either reach the game page through HybridWebViewRenderer as a shrunk Base64 JPEG or answer the
 * web view's pending file chooser. Back presses turn into an exit confirmation.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.Graphics;
using Android.Hardware.Camera2;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Service.Wallpaper;
using Android.Util;
using Android.Views;
using Android.Webkit;
using AndroidX.Core.Content;
using GPSPlayGame.Droid;
using Java.IO;
using Java.Lang;
using Java.Util;
using System;
using System.IO;
using static Android.Gms.Common.Apis.GoogleApiClient;
using static Android.Gms.Common.Apis.ResultCallback;

namespace CustomRenderer.Droid
{
    [Activity(Label = "GPSPlayGame", Icon = "@drawable/launcher_foreground",Theme = "@style/splashscreen", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsApplicationActivity, AndroidX.Core.App.ActivityCompat.IOnRequestPermissionsResultCallback
    {
        /// <summary>
        /// Path of the captured image; OnActivityResult reads it on both branches, so it has to
        /// point at the photo file before the result arrives.
        /// </summary>
        public static Java.IO.File _file;
        public static Java.IO.File _dir;
        public static Bitmap bitmap;
        static MainActivity instance;
        public static MainActivity Instance => instance;

        protected override void OnCreate(Bundle bundle)
        {

            this.Window.AddFlags(WindowManagerFlags.Fullscreen | WindowManagerFlags.KeepScreenOn | WindowManagerFlags.TurnScreenOn);

            SetTheme(16973931);
            base.OnCreate(bundle);
            Xamarin.Forms.Forms.Init(this, bundle);
            LoadApplication(new App());
            instance = this;
            _dir = new Java.IO.File(
                Android.OS.Environment.GetExternalStoragePublicDirectory(
                    Android.OS.Environment.DirectoryPictures), "GameCamera");
            if (!_dir.Exists())
            {
                _dir.Mkdirs();
            }
            CheckAllPermissions();
            var builder = new StrictMode.VmPolicy.Builder();
            StrictMode.SetVmPolicy(builder.Build());
            ZXing.Mobile.MobileBarcodeScanner.Initialize(Application);
        }
        public bool CheckAllPermissions()
        {
            bool finalAnswer = true;
            // Each step runs only while every earlier permission is already granted, so at most
            // one request is sent per call, in the order location (112), camera (113), audio
            // (115), write (114), read (116).
            finalAnswer = finalAnswer & CheckPermission(Android.Manifest.Permission.AccessFineLocation, 112);

            if (finalAnswer)
                finalAnswer = finalAnswer & CheckPermission(Android.Manifest.Permission.Camera, 113);

            if (finalAnswer)
                finalAnswer = finalAnswer & CheckPermission(Android.Manifest.Permission.RecordAudio, 115);

            if (finalAnswer)
                finalAnswer = finalAnswer & CheckPermission(Android.Manifest.Permission.WriteExternalStorage, 114);

            if (finalAnswer)
                finalAnswer = finalAnswer & CheckPermission(Android.Manifest.Permission.ReadExternalStorage, 116);

            return finalAnswer;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // Only the first result is checked. A grant re-runs the chain so the next missing
            // permission gets requested, while a denial ends the chain until CheckAllPermissions
            // is called again.
            if (grantResults.Length != 0 && grantResults[0] == Permission.Granted)
                CheckAllPermissions();
        }

        protected bool CheckPermission(string permission, int internalCode)
        {
            // Returns false when a request had to be sent; the outcome arrives later in
            // OnRequestPermissionsResult with internalCode as the request code.
            if (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(this, permission) != Permission.Granted)
            {
                AndroidX.Core.App.ActivityCompat.RequestPermissions(this, new string[] { permission }, internalCode);
                return false;
            }
            return true;
        }
        public void ShowMessage(string title, string message)
        {
            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
            var dialog = alert.Create();

            dialog.SetTitle(title);
            dialog.SetMessage(message);
            dialog.SetButton("OK", (snd, de) => { });
            dialog.Show();
        }
        public override void OnBackPressed()
        {
            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
            var dialog = alert.Create();

            dialog.SetTitle("Exit application");
            dialog.SetMessage("Do you want to exit the application?");
            dialog.SetButton("OK", (snd, de) =>
            {
                HybridWebViewRenderer.Instance.CloseGame();
                Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
            });
            dialog.SetButton2("Cancel", (snd, de) => { });
            dialog.Show();
        }

        /// <summary>
        /// Fits the image inside maxWidth by maxHeight while keeping its aspect ratio, which can
        /// shrink or enlarge it. For example, 4000x3000 into 800x1200 gives ratioBitmap 1.33
        /// against ratioMax 0.67, so the width stays 800 and the height becomes 600. A zero or
        /// negative bound returns the image untouched.
        /// </summary>
        Bitmap Resize(Android.Graphics.Bitmap image, int maxWidth, int maxHeight)
        {
            if (maxHeight > 0 && maxWidth > 0)
            {
                int width = image.Width;
                int height = image.Height;
                float ratioBitmap = (float)width / height;
                float ratioMax = (float)maxWidth / maxHeight;

                int finalWidth = maxWidth;
                int finalHeight = maxHeight;
                if (ratioMax > ratioBitmap)
                {
                    finalWidth = (int)(maxHeight * ratioBitmap);
                }
                else
                {
                    finalHeight = (int)(maxWidth / ratioBitmap);
                }
                image = Android.Graphics.Bitmap.CreateScaledBitmap(image, finalWidth, finalHeight, true);
                return image;
            }
            else
            {
                return image;
            }
        }
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // A null file chooser callback means the camera was started for the game itself;
            // otherwise the result answers a file input in the web page.
            if (HybridWebViewRenderer.Instance.Wco.pFilePathCallback == null)
            {
                if (resultCode == Result.Ok)
                {
                    // Any failure while reading, scaling or encoding is swallowed, so nothing
                    // reaches the page.
                    try
                    {
                        var exif = new ExifInterface(_file.AbsolutePath);
                        int rotate = 0;
                        try
                        {
                            // This is the raw EXIF orientation value, kept at 0 when the tag is
                            // missing or not a number. The pixels are not rotated here; the value
                            // is passed to the page instead.
                            rotate = int.Parse(exif.GetAttribute(ExifInterface.TagOrientation));
                        }
                        catch { }
                        using (Android.Graphics.Bitmap bmp = Android.Graphics.BitmapFactory.DecodeFile(_file.AbsolutePath))
                        {
                            // This bitmap is only resized to fit 800x1200. It is then compressed
                            // to JPEG at quality 60 and Base64 encoded.
                            using (Android.Graphics.Bitmap rotated = Resize(bmp, 800, 1200))
                            {
                                System.IO.MemoryStream stream = new System.IO.MemoryStream();
                                rotated.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 60, stream);
                                byte[] byteArray = stream.ToArray();
                                string encoded = Convert.ToBase64String(byteArray);

                                HybridWebViewRenderer.Instance.InjectJS("ge.externalPicture('" + encoded + "', " + rotate.ToString() + ")");
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            else
            {
                // The chooser callback always gets an answer: the photo's file URI on success, an
                // empty array otherwise.
                if (resultCode == Result.Ok)
                    HybridWebViewRenderer.Instance.Wco.pFilePathCallback.OnReceiveValue(new Android.Net.Uri[] { Android.Net.Uri.FromFile(_file) });
                else
                    HybridWebViewRenderer.Instance.Wco.pFilePathCallback.OnReceiveValue(new Android.Net.Uri[] { });
            }

        }

    }
}
