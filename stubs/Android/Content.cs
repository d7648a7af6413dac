// Stand-in for Mono.Android's Android.Content (context, intents, preferences, content resolver), Android.Content.PM
// and Android.Content.Res. App files live under $HOME/.briteren; resources are read from the app's Resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content.PM;
using Android.StandIn;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }

    [Flags]
    public enum ActivityFlags { GrantReadUriPermission = 1, GrantWriteUriPermission = 2 }

    public abstract class Context : Java.Lang.Object
    {
        /// <summary>The app's private data folder, $HOME/.briteren.</summary>
        public static string DataDir => Path.Combine(System.Environment.GetEnvironmentVariable("HOME") ?? ".", ".briteren");

        public virtual void StartActivity(Intent intent) => Host.StartActivity(this, intent);

        /// <summary>
        /// The intent is only recorded and logged here; nothing here calls a receiver, while
        /// Android delivers it to the receivers registered for its action.
        /// </summary>
        public void SendBroadcast(Intent intent)
        {
            lock (Host.Intents) Host.Intents.Add(intent);
            Host.Write("[host] broadcast " + intent.Action);
        }

        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public PackageManager PackageManager { get; } = new PackageManager();
        public Context ApplicationContext => Android.App.Application.Context;
        public Res.Resources Resources { get; } = new Res.Resources();

        public Java.IO.File GetExternalFilesDir(string type)
        {
            var dir = Path.Combine(DataDir, "files", type ?? "");
            Directory.CreateDirectory(dir);
            return new Java.IO.File(dir);
        }

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => new SharedPreferences(name);

        /// <summary>
        /// Only "activity" and "power" give a service here, and any other name gives null; Android
        /// serves many more names.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) =>
            name == "activity" ? new Android.App.ActivityManager() : name == "power" ? new Android.OS.PowerManager() : (Java.Lang.Object)null;
    }

    public class Intent : Java.Lang.Object
    {
        public Intent(string action) { Action = action; }
        public Intent(Context packageContext, Type type) { Type = type; }

        public string Action { get; }
        public Type Type { get; }
        public Android.Net.Uri Data { get; private set; }
        public string MimeType { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public readonly Dictionary<string, object> Extras = new Dictionary<string, object>();

        Intent Put(string name, object value) { Extras[name] = value; return this; }
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, Android.OS.IParcelable value) => Put(name, value);

        public bool GetBooleanExtra(string name, bool defaultValue) => Extras.TryGetValue(name, out var v) && v is bool b ? b : defaultValue;
        public int GetIntExtra(string name, int defaultValue) => Extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue;
        public string GetStringExtra(string name) => Extras.TryGetValue(name, out var v) ? v as string : null;

        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; MimeType = type; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        public override string ToString() => (Type?.Name ?? Action) + string.Concat(Extras.Select(e => " " + e.Key + "=" + e.Value));
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context context, string className) { ClassName = className; }
        public string ClassName { get; }
    }

    public class ContentValues : Java.Lang.Object
    {
        public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
        public void Put(string key, string value) => Values[key] = value;
    }

    /// <summary>The media store keeps files by path: an inserted row's Uri is its _data file.</summary>
    public class ContentResolver : Java.Lang.Object
    {
        /// <summary>
        /// No row is stored: a _data value gives that file's Uri, else the given Uri; Android's
        /// media store gives a content Uri for the new row.
        /// </summary>
        public Android.Net.Uri Insert(Android.Net.Uri url, ContentValues values) =>
            values.Values.TryGetValue("_data", out var path) ? Android.Net.Uri.FromFile(new Java.IO.File(path)) : url;

        /// <summary>
        /// Opens Uri.Path as a local file, so only file Uris work here; Android also opens content
        /// Uris through their provider.
        /// </summary>
        public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(uri.Path);
    }

    public interface ISharedPreferences
    {
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        bool Commit();
        void Apply();
    }

    /// <summary>Preferences kept as key=value lines in $HOME/.briteren/shared_prefs/NAME.prefs.</summary>
    class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        static readonly object gate = new object();
        readonly string file;
        readonly Dictionary<string, string> edits = new Dictionary<string, string>();

        public SharedPreferences(string name) { file = Path.Combine(Context.DataDir, "shared_prefs", name + ".prefs"); }

        Dictionary<string, string> Read()
        {
            lock (gate)
                return File.Exists(file)
                    ? File.ReadAllLines(file).Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1])
                    : new Dictionary<string, string>();
        }

        public bool GetBoolean(string key, bool defValue) => Read().TryGetValue(key, out var v) && bool.TryParse(v, out var b) ? b : defValue;
        public ISharedPreferencesEditor Edit() => new SharedPreferences(Path.GetFileNameWithoutExtension(file));
        public ISharedPreferencesEditor PutBoolean(string key, bool value) { edits[key] = value ? "true" : "false"; return this; }

        public bool Commit()
        {
            lock (gate)
            {
                var all = Read();
                foreach (var e in edits) all[e.Key] = e.Value;
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllLines(file, all.Select(e => e.Key + "=" + e.Value));
            }
            return true;
        }

        /// <summary>
        /// Writes at once, as Commit does; Android's Apply updates memory at once and writes the
        /// file in the background.
        /// </summary>
        public void Apply() => Commit();
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }
    public enum ScreenOrientation { Portrait = 1 }
    public enum Permission { Granted = 0, Denied = -1 }
    [Flags]
    public enum PackageInfoFlags { MetaData = 128 }
    public enum ComponentEnabledState { Default = 0, Enabled = 1, Disabled = 2 }
    [Flags]
    public enum ComponentEnableOption { DontKillApp = 1 }

    public class ApplicationInfo : Java.Lang.Object
    {
        public string PackageName;
    }

    /// <summary>Other apps on the phone: each has a plain 48x48 icon and its package name as label.</summary>
    public class PackageManager : Java.Lang.Object
    {
        public Android.Graphics.Drawables.Drawable GetApplicationIcon(string packageName) => new Android.Graphics.Drawables.Drawable();
        /// <summary>
        /// Any name gives an info here; Android throws PackageManager.NameNotFoundException for a
        /// package that isn't installed.
        /// </summary>
        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags) => new ApplicationInfo { PackageName = packageName };
        public string GetApplicationLabel(ApplicationInfo info) => info.PackageName;
        public void SetComponentEnabledSetting(ComponentName componentName, ComponentEnabledState newState, ComponentEnableOption flags) { }
    }
}

namespace Android.Content.Res
{
    /// <summary>Resources by id: the app's generated Resource class names the id, Resources/values/strings.xml holds the text.</summary>
    public class Resources : Java.Lang.Object
    {
        /// <summary>
        /// A missing string gives the resource's name from the Resource class here; Android throws
        /// Resources.NotFoundException.
        /// </summary>
        public string GetText(int id)
        {
            var name = Name("String", id);
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", "values", "strings.xml");
            var text = File.Exists(file)
                ? XDocument.Load(file).Root.Elements("string").FirstOrDefault(e => (string)e.Attribute("name") == name)?.Value
                : null;
            return text ?? name;
        }

        static Type resource;

        /// <summary>The app's Resource class (the activity assemblies' generated one).</summary>
        static Type Resource()
        {
            if (resource == null)
                resource = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => !a.IsDynamic && a.GetCustomAttributes<Android.Runtime.ResourceDesignerAttribute>().Any())
                    .Select(a => a.GetType(a.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>().FullName))
                    .FirstOrDefault(t => t != null);
            return resource;
        }

        internal static string Name(string kind, int id) =>
            Resource()?.GetNestedType(kind)?.GetFields().FirstOrDefault(f => f.IsLiteral && (int)f.GetRawConstantValue() == id)?.Name;

        internal static int Id(string kind, string name) =>
            Resource()?.GetNestedType(kind)?.GetField(name)?.GetRawConstantValue() is int i ? i : 0;
    }
}
