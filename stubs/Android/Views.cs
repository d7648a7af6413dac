// Stand-in for Mono.Android's Android.Views and Android.Widget: views are plain objects with ids, text and
// Click; LayoutInflater builds them from the app's Resources/layout/NAME.axml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View() { }
        public View(Context context) { Context = context; }

        public Context Context { get; internal set; }
        public int Id { get; set; }
        public readonly List<View> Children = new List<View>();
        public event EventHandler Click;

        /// <summary>A user's tap: raises Click; false when nothing listens.</summary>
        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public IEnumerable<View> All() => new[] { this }.Concat(Children.SelectMany(c => c.All()));
        public T FindViewById<T>(int id) where T : View => All().FirstOrDefault(v => v.Id == id && v is T) as T;
    }

    public class ViewGroup : View
    {
        public ViewGroup() { }
        public ViewGroup(Context context) : base(context) { }
    }

    public class TextureView : View { }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;
        LayoutInflater(Context context) { this.context = context; }
        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root)
        {
            var name = Android.Content.Res.Resources.Name("Layout", resource);
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", "layout", name + ".axml");
            if (name == null || !File.Exists(file)) throw new InvalidOperationException("no layout " + resource);
            var view = Build(XDocument.Load(file).Root);
            // The inflated view is returned even when it is added to root; Android's Inflate
            // returns root itself when a root is given.
            root?.Children.Add(view);
            return view;
        }

        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        View Build(XElement e)
        {
            View v;
            switch (e.Name.LocalName)
            {
                case "TextView": v = new Android.Widget.TextView(); break;
                case "Button": v = new Android.Widget.Button(); break;
                case "ImageView": v = new Android.Widget.ImageView(); break;
                // An unknown tag becomes a plain ViewGroup when it has child elements, else a
                // View; Android builds the named class and throws an InflateException when it
                // cannot.
                default: v = e.HasElements ? new ViewGroup() : new View(); break;
            }
            v.Context = context;
            var id = (string)e.Attribute(android + "id");
            if (id != null) v.Id = Android.Content.Res.Resources.Id("Id", id.Substring(id.IndexOf('/') + 1));
            var text = (string)e.Attribute(android + "text");
            if (v is Android.Widget.TextView t && text != null)
                t.Text = text.StartsWith("@string/") ? context.Resources.GetText(Android.Content.Res.Resources.Id("String", text.Substring(8))) : text;
            foreach (var c in e.Elements()) v.Children.Add(Build(c));
            return v;
        }
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public string Text { get; set; }
    }

    public class Button : TextView { }

    public class ImageView : Android.Views.View
    {
        /// <summary>The picture on show.</summary>
        public Android.Net.Uri ImageUri { get; private set; }
        public void SetImageURI(Android.Net.Uri uri) => ImageUri = uri;
    }
}
