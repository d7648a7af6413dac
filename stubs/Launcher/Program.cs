// Stand-in for the Android launcher: puts one stand-in watch in range, starts the app's MainLauncher
// activity with an empty intent and keeps the main loop going until the input ends or the app ends
// its process. Dialogs are shown on the console and answered by typing; typed lines also play the
// watch ("watch cmd key bytes") and the phone ("notify package text"), and the phone's gallery,
// camera and crop apps answer with the gallery's first picture.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Service.Notification;
using Android.StandIn;
using Robotics.Mobile.Core.Bluetooth.LE;

var watch = new StandInWatch("Stand-in watch", new Guid("5ec0a7c4-0000-4000-8000-00000000a7c4"));
lock (Adapter.InRange)
    Adapter.InRange.Add(watch);

// Worn, the watch answers each time frame with its clock directory (the A5XX faces), so the link holds.
watch.Wrote += frame =>
{
    if (frame.Length >= 4 && frame[0] == 1 && frame[1] == 0)
        Task.Run(() => watch.Notify(StandInWatch.Frame(1, 0, 0, 65, 53, 88, 88, 1, 0, 2, 240, 0, 24, 1)));
};

var listener = new AllaRel();
listener.OnCreate();
Host.Outside = line =>
{
    var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 3 && words[0] == "notify")
    {
        Host.Write("[host] notification from " + words[1]);
        listener.OnNotificationPosted(new StatusBarNotification(words[1],
            new Notification { TickerText = words[2], When = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }));
        return true;
    }
    words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length < 3 || words[0] != "watch")
        return false;
    var bytes = new byte[words.Length - 1];
    if (!words.Skip(1).Select((w, i) => byte.TryParse(w, out bytes[i])).All(ok => ok))
        Host.Write("[host] watch <cmd> <key> [byte...]: each a number 0-255");
    else
        watch.Notify(StandInWatch.Frame(bytes[0], bytes[1], bytes.Skip(2).ToArray()));
    return true;
};

// The gallery, camera or crop app writes the gallery's first picture (BRITEREN_GALLERY, else ~/Pictures) to the request's output, or returns it.
Host.ResultRequested += request =>
{
    var picture = Plugin.Media.CrossMedia.Current.PickPhotoAsync().Result?.Path;
    if (picture == null)
    {
        Host.Write("[host] " + request.Intent.Action + ": no picture in the gallery, cancelled");
        request.Reply(Result.Canceled);
    }
    else if (request.Intent.Extras.TryGetValue("output", out var output) && output is Android.Net.Uri uri)
    {
        File.Copy(picture, uri.Path, true);
        Host.Write("[host] " + request.Intent.Action + ": " + picture + " written to " + uri.Path);
        request.Reply(Result.Ok);
    }
    else
    {
        Host.Write("[host] " + request.Intent.Action + ": " + picture + " returned");
        request.Reply(Result.Ok, new Android.Content.Intent((string)null).SetData(Android.Net.Uri.Parse("file://" + picture)));
    }
};

Host.Interactive = true;
Host.ListenToConsole();
Host.Launch(Host.MainLauncher(typeof(Briteren.Droid.MainActivity).Assembly));

// Input ended: let the app finish what it is doing (the main thread quiet for a second), then stop.
while (!Host.Killed && !(Host.InputEnded && DateTime.UtcNow - Host.Looper.LastBusy > TimeSpan.FromSeconds(1)))
    Thread.Sleep(100);
Host.Write(Host.Killed ? "[host] the app ended" : "[host] input ended");
return 0;
