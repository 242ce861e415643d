/*
 * Drives the app through Device: each test boots the main activity, feeds scripted input lines and
 * compares the printed output. Play answers the five startup permission prompts with grant and
 * drops their output, so a test sees only what its own lines produced. Photo writes JPEG files for
 * the camera input and can splice extra bytes into them for EXIF data.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.Gms.Location;
using Android.Views;
using CustomRenderer.Droid;
using SkiaSharp;
using Xunit;

public class JobTests
{
    StringWriter output;

    /// <summary>
    /// Output is redirected anew for each run, so every result starts empty. Boot also clears
    /// grants and turns GPS back on.
    /// </summary>
    string Run(params string[] lines)
    {
        Console.SetOut(output = new StringWriter());
        Device.Boot();
        Array.ForEach(lines, Device.Input);
        return output.ToString();
    }

    /// <summary>
    /// Output of the five grants is one load line plus five asked lines, so [6..] skips them; e.g.
    /// Play("js gps") returns only the GPS lines and a trailing empty string.
    /// </summary>
    string[] Play(params string[] lines) => Run(Enumerable.Repeat("grant", 5).Concat(lines).ToArray()).Split('\n')[6..];

    static string Photo(int width, int height, string exif = "")
    {
        var jpeg = new SKBitmap(width, height).Encode(SKEncodedImageFormat.Jpeg, 90).ToArray();
        var path = Path.GetTempFileName();
        // The extra bytes go right after the two-byte JPEG start marker, ahead of the rest of the
        // image.
        File.WriteAllBytes(path, jpeg[..2].Concat(exif.Select(c => (byte)c)).Concat(jpeg[2..]).ToArray());
        return path;
    }

    [Fact]
    public void Launch()
    {
        var pictures = Path.GetTempPath() + "GPSPlayGame-storage/Pictures";
        // Creating and then deleting the folder makes sure it is absent, so the final check proves
        // that launching created GameCamera.
        Directory.CreateDirectory(pictures).Delete(true);
        Assert.Equal("load http://localhost:8080/\nasked android.permission.ACCESS_FINE_LOCATION\n", Run());
        Assert.Equal(WindowManagerFlags.Fullscreen | WindowManagerFlags.KeepScreenOn | WindowManagerFlags.TurnScreenOn, MainActivity.Instance.Window.Flags);
        Assert.True(Directory.Exists(pictures + "/GameCamera"));
    }

    [Fact]
    public void Permissions()
    {
        // After the load line, the five asked lines must come in this order even with a deny among
        // the answers.
        Assert.EndsWith("LOCATION\nCAMERA\nRECORD_AUDIO\nWRITE_EXTERNAL_STORAGE\nREAD_EXTERNAL_STORAGE\n", Run("grant", "grant", "grant", "grant", "deny", "grant").Replace("asked android.permission.", ""));
    }

    [Fact]
    public void Splash()
    {
        var launched = Run();
        Device.Launch(typeof(SplashActivity));
        // Launching the splash activity must print exactly what a fresh boot printed, so the text
        // is doubled.
        Assert.Equal(launched + launched, output.ToString());
    }

    [Fact]
    public void ShowMessageAsWhenGpsIsOff()
    {
        Assert.Equal(new[] { "dialog GPS: Please switch GPS on to play. [OK]", "" }, Play("gps off", "js gps", "press OK"));
        // With GPS off, no location request may be registered.
        Assert.Empty(LocationServices.FusedLocationApi.Requests);
    }

    [Fact]
    public void Back()
    {
        var exit = "dialog Exit application: Do you want to exit the application? [OK] [Cancel]\n";
        // Cancel keeps the app running, and OK on the second exit dialog kills the process.
        Assert.EndsWith("ACCESS_FINE_LOCATION\n" + exit + exit + "killed " + Environment.ProcessId + "\n", Run("back", "press Cancel", "back", "press OK"));
    }

    [Fact]
    public void PictureForTheGame()
    {
        var orientation6 = "\xff\xe1\0\"Exif\0\0MM\0*\0\0\0\b\0\x01\x01\x12\0\x03\0\0\0\x01\0\x06\0\0\0\0\0\0";
        var lines = Play("js picture", "camera " + Photo(1600, 900, orientation6), "js picture", "camera " + Photo(90, 60), "js picture", "cancel", "js picture", "camera " + Path.GetTempFileName());
        // The second argument is expected to be 6 for this photo, while the picture travels as a
        // base64 string.
        Assert.Matches(@"^js ge\.externalPicture\('/9j/\S+', 6\)$", lines[1]);
        var picture = SKBitmap.Decode(Convert.FromBase64String(lines[1].Split('\'')[1]));
        // 1600x900 is expected to come back halved, as 800x450.
        Assert.Equal((800, 450), (picture.Width, picture.Height));
        Assert.EndsWith("', 0)", lines[3]);
        // After cancel and after an empty file, only the next camera start line appears and no
        // picture reaches the page.
        Assert.Equal(new[] { lines[0], lines[0], "" }, lines[4..]);
    }

    [Fact]
    public void PictureForTheFileInput()
    {
        var tall = Photo(900, 1600);
        var lines = Play("choose", "camera " + tall, "choose", "cancel", "js picture", "camera " + tall);
        Assert.Matches("^chosen file:///.+/Pictures/GameCamera/[^/]+\\.jpg$", lines[1]);
        Assert.Equal(File.ReadAllBytes(tall), File.ReadAllBytes(lines[1][14..]));
        // A canceled camera still answers the chooser, but with no paths.
        Assert.Equal("chosen", lines[3]);
        Assert.StartsWith("js ge.externalPicture('", lines[5]);
    }

    [Fact]
    public void GpsForTheGame()
    {
        // French culture would print decimal commas, so this checks invariant formatting of
        // coordinates.
        CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
        Assert.Equal(new[] { "js ge.externalLocation(46.52, 6.63)", "js ge.externalLocation(46.53, 6.64)", "" }, Play("js gps", "fix 46.52 6.63", "fix 46.53 6.64"));
        Assert.Equal(6.64, GameService.Instance.LastLocation.Longitude);
        var request = LocationServices.FusedLocationApi.Requests[GameService.Instance];
        // Expects high accuracy and 1000 ms for both the interval and the fastest interval.
        Assert.Equal((LocationRequest.PriorityHighAccuracy, 1000L, 1000L), (request.Priority, request.Interval, request.FastestInterval));
        Device.Input("back");
        Device.Input("press OK");
        // Confirming exit must remove the location request.
        Assert.Empty(LocationServices.FusedLocationApi.Requests);
    }
}
