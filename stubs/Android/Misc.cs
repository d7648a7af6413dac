// Stand-in for the rest of Mono.Android the head names: Android.Graphics (a bitmap is only its size; an encoded
// picture is a blank image), Android.Net.Uri, Android.Provider.MediaStore, the notification listener, the
// support library's permission helpers (everything is granted) and Java.Lang / Java.IO.
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Android.Graphics
{
    public enum Format { Opaque = -1, Translucent = -3 }

    public struct Color
    {
        /// <summary>
        /// The value is the struct's default, not a colour; Android's Color.White is opaque white.
        /// </summary>
        public static Color White => new Color();
    }

    public class Bitmap : Java.Lang.Object
    {
        /// <summary>A blank 1x1 picture, what an encoded bitmap is here.</summary>
        public static readonly byte[] Blank = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");

        public int Width { get; private set; }
        public int Height { get; private set; }
        /// <summary>
        /// The bitmap holds only its width and height and ignores the config; Android allocates the
        /// pixels.
        /// </summary>
        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap { Width = width, Height = height };

        /// <summary>
        /// Writes the same Blank bytes whatever the format and quality, and always returns true;
        /// Android encodes this bitmap's own pixels in the format asked for.
        /// </summary>
        public async Task<bool> CompressAsync(CompressFormat format, int quality, Stream stream)
        {
            await stream.WriteAsync(Blank, 0, Blank.Length);
            return true;
        }

        public class Config : Java.Lang.Object
        {
            public static Config Argb8888 { get; } = new Config();
            public static Config Rgb565 { get; } = new Config();
        }

        public class CompressFormat : Java.Lang.Object
        {
            public static CompressFormat Jpeg { get; } = new CompressFormat();
        }
    }

    public class Canvas : Java.Lang.Object
    {
        public Canvas(Bitmap bitmap) { }
        /// <summary>
        /// Nothing is drawn, and the colour is ignored.
        /// </summary>
        public void DrawColor(Color color) { }
    }

    public class SurfaceTexture : Java.Lang.Object { }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        /// <summary>
        /// The size is fixed at 48 for every drawable; Android gives the drawable's own size, or -1
        /// when it has none.
        /// </summary>
        public int IntrinsicWidth => 48;
        public int IntrinsicHeight => 48;
        public Format Opacity => Format.Translucent;
        public void SetBounds(int left, int top, int right, int bottom) { }
        public void Draw(Canvas canvas) { }
    }
}

namespace Android.Hardware
{
    public class Camera : Java.Lang.Object { }
    public enum CameraFacing { Back = 0, Front = 1 }
}

namespace Android.Media
{
    /// <summary>Placeholder: the head imports this namespace without using a type from it.</summary>
    public static class MediaNamespace { }
}

namespace Android.Bluetooth
{
    /// <summary>Placeholder: the head imports this namespace without using a type from it.</summary>
    public static class BluetoothNamespace { }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);
        /// <summary>The file path of a file: Uri (or the text after the scheme).</summary>
        public string Path => text.StartsWith("file://") ? text.Substring(7) : text;
        public override string ToString() => text;
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public static class Images
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/images/media");
                public static Android.Net.Uri InternalContentUri { get; } = Android.Net.Uri.Parse("content://media/internal/images/media");
            }
        }

        public static class Video
        {
            public static class Media
            {
                public static class InterfaceConsts
                {
                    public const string Data = "_data";
                }
            }
        }
    }
}

namespace Android.Service.Notification
{
    public class StatusBarNotification : Java.Lang.Object
    {
        public StatusBarNotification(string packageName, Android.App.Notification notification)
        {
            PackageName = packageName;
            Notification = notification;
        }

        public string PackageName { get; }
        public Android.App.Notification Notification { get; }
    }

    public abstract class NotificationListenerService : Android.App.Service
    {
        public virtual void OnNotificationPosted(StatusBarNotification sbn) { }
        public virtual void OnNotificationRemoved(StatusBarNotification sbn) { }
        public virtual void OnListenerConnected() { }
    }
}

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        /// <summary>The user grants every permission asked for.</summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) =>
            Android.StandIn.Host.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions,
                Array.ConvertAll(permissions, _ => Permission.Granted)));
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) => Permission.Granted;
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Activity { }
}

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose() => Dispose(true);
        protected virtual void Dispose(bool disposing) { }
    }

    public class Class : Object
    {
        public string Name { get; private set; }
        /// <summary>
        /// Name is the .NET type's FullName here, whereas Xamarin.Android gives the Java name the
        /// type is registered under.
        /// </summary>
        public static Class FromType(Type type) => new Class { Name = type.FullName };
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public File(string parent, string child) : this(System.IO.Path.Combine(parent, child)) { }
        public string AbsolutePath { get; }
        public bool Exists() => System.IO.File.Exists(AbsolutePath) || Directory.Exists(AbsolutePath);

        public bool CreateNewFile()
        {
            if (Exists()) return false;
            // Missing parent folders are made first; Java's createNewFile throws an IOException
            // when the parent folder does not exist.
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(AbsolutePath));
            System.IO.File.WriteAllBytes(AbsolutePath, new byte[0]);
            return true;
        }
    }

    public class FileOutputStream : Java.Lang.Object
    {
        readonly FileStream stream;
        public FileOutputStream(File file) { stream = new FileStream(file.AbsolutePath, FileMode.Create); }
        public Task WriteAsync(byte[] buffer) => stream.WriteAsync(buffer, 0, buffer.Length);
        public void Flush() => stream.Flush();
        public void Close() => stream.Dispose();
        protected override void Dispose(bool disposing) => stream.Dispose();
    }
}
