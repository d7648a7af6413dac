// Stand-in for the Android launcher: puts one stand-in watch in range, starts the app's MainLauncher
// activity with an empty intent and keeps the main loop going until the input ends or the app ends
// its process. Dialogs are shown on the console and answered by typing.
using System;
using System.Threading;
using Android.StandIn;
using Robotics.Mobile.Core.Bluetooth.LE;

lock (Adapter.InRange)
    Adapter.InRange.Add(new StandInWatch("Stand-in watch", new Guid("5ec0a7c4-0000-4000-8000-00000000a7c4")));

Host.Interactive = true;
Host.ListenToConsole();
Host.Launch(Host.MainLauncher(typeof(Briteren.Droid.MainActivity).Assembly));

// Input ended: let the app finish what it is doing (the main thread quiet for a second), then stop.
while (!Host.Killed && !(Host.InputEnded && DateTime.UtcNow - Host.Looper.LastBusy > TimeSpan.FromSeconds(1)))
    Thread.Sleep(100);
Host.Write(Host.Killed ? "[host] the app ended" : "[host] input ended");
return 0;
