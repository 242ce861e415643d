/*
 * Splash screen that shows only its theme and immediately starts MainActivity.
 */
using Android.App;
using Android.OS;
using Android.Content.PM;

namespace CustomRenderer.Droid
{
    [Activity(Label = "SplashActivity", Icon = "@drawable/icon", Theme = "@style/splashscreen", MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize)]

    public class SplashActivity : Android.App.Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Finish is not called, so this activity stays beneath MainActivity.
            StartActivity(typeof(MainActivity));
        }
    }
}
