// Stand-in for an Android device: it launches the MainLauncher activity and reads an event a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Gms.Location;
using Android.Webkit;

public static class Device
{
    public static readonly HashSet<string> Granted = new();
    public static bool Gps, Killed;
    public static WebView WebView;
    static Activity current;
    public static Action<bool> Answer;
    public static Action<string> Press;
    public static Action<Result> OnResult;
    public static Intent Started;

    public static void Main()
    {
        Boot();
        for (string line; !Killed && (line = Console.ReadLine()) != null;)
            Input(line);
    }

    public static void Boot()
    {
        Granted.Clear();
        Gps = true;
        Launch(typeof(Device).Assembly.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
    }

    public static void Input(string line)
    {
        var words = line.Split(' ');
        switch (words[0])
        {
            case "grant" or "deny": Take(ref Answer)?.Invoke(line == "grant"); break;
            case "back": current.OnBackPressed(); break;
            case "press": Take(ref Press)?.Invoke(line[6..]); break;
            case "js":
                var bridge = WebView.Interfaces["jsBridge"];
                bridge.GetType().GetMethods().Single(m => m.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name == "invokeAction").Invoke(bridge, new[] { line[3..] });
                break;
            case "choose": WebView.ChromeClient.OnShowFileChooser(WebView, WebView, null); break;
            case "camera" when OnResult != null: File.Copy(line[7..], ((Android.Net.Uri)Started.Extras[Android.Provider.MediaStore.ExtraOutput]).Path, true); Take(ref OnResult)(Result.Ok); break;
            case "cancel": Take(ref OnResult)?.Invoke(Result.Canceled); break;
            case "gps": Gps = words[1] == "on"; break;
            case "fix":
                var location = new Android.Locations.Location { Latitude = double.Parse(words[1], CultureInfo.InvariantCulture), Longitude = double.Parse(words[2], CultureInfo.InvariantCulture) };
                foreach (var listener in LocationServices.FusedLocationApi.Requests.Keys.ToList())
                    listener.OnLocationChanged(location);
                break;
        }
    }

    static T Take<T>(ref T pending) { var taken = pending; pending = default; return taken; }
    public static void Show(string line) => Console.WriteLine(line);
    public static void Launch(Type type) { current = (Activity)Activator.CreateInstance(type); current.Create(); }
}
