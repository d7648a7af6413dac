// Stand-in for Mono.Android's Android.OS, Android.Runtime and the Android.Manifest permission names.
using System;
using System.IO;
using Android.StandIn;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly System.Collections.Generic.Dictionary<string, string> strings = new System.Collections.Generic.Dictionary<string, string>();
        public void PutString(string key, string value) => strings[key] = value;
        public string GetString(string key) => strings.TryGetValue(key, out var v) ? v : null;
    }
    public interface IBinder { }
    public interface IParcelable { }

    public static class Build
    {
        /// <summary>The phone's brand: BRITEREN_BRAND, else "standin".</summary>
        public static string Brand => System.Environment.GetEnvironmentVariable("BRITEREN_BRAND") ?? "standin";
    }

    public static class Environment
    {
        public static string DirectoryPictures => "Pictures";
        public static string DirectoryDcim => "DCIM";

        /// <summary>Shared storage, $HOME/.briteren/storage/TYPE.</summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var dir = Path.Combine(Android.Content.Context.DataDir, "storage", type);
            Directory.CreateDirectory(dir);
            return new Java.IO.File(dir);
        }
    }

    public enum WakeLockFlags { Full = 26 }

    public class PowerManager : Java.Lang.Object
    {
        /// <summary>
        /// The level, flags and tag are ignored, and the lock keeps nothing awake.
        /// </summary>
        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock();

        public class WakeLock : Java.Lang.Object
        {
            public bool IsHeld { get; private set; }
            public void Acquire() => IsHeld = true;
            /// <summary>
            /// One Release clears IsHeld however many Acquire calls came before; Android's wake
            /// locks count references by default, so each Acquire needs its own Release.
            /// </summary>
            public void Release() => IsHeld = false;
        }
    }

    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;

        /// <summary>Ending this process ends the app's main loop (Host.Killed); the test host itself lives on.</summary>
        public static void KillProcess(int pid)
        {
            if (pid == MyPid()) Host.Kill();
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    /// <summary>Called by the generated Resource class; ids are fixed here, so there is nothing to update.</summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }

    /// <summary>Names the app's generated Resource class.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Bluetooth = "android.permission.BLUETOOTH";
            public const string BluetoothAdmin = "android.permission.BLUETOOTH_ADMIN";
            public const string BluetoothPrivileged = "android.permission.BLUETOOTH_PRIVILEGED";
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string Vibrate = "android.permission.VIBRATE";
            public const string WakeLock = "android.permission.WAKE_LOCK";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string Camera = "android.permission.CAMERA";
        }
    }
}
