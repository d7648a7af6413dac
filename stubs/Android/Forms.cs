// Stand-in for Xamarin.Forms.Platform.Android (Forms.Init, FormsAppCompatActivity, PageRenderer, ExportRenderer)
// and Xamarin.Essentials' Android Platform class. Forms runs on the host's main thread; the page on screen gets
// OnAppearing/OnDisappearing as the Android renderers give them, and alerts are answered by the run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.StandIn;
using Microcharts.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
            Handler = handler;
            Target = target;
        }

        public Type Handler { get; }
        public Type Target { get; }
    }

    public static class Forms
    {
        static bool registered;
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Host.EnsureStarted();
            if (registered) return;
            Device.PlatformServices = new PlatformServices();
            registered = true;
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Forms), "Xamarin.SendAlert", (p, a) => Screen.OnAlert(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(typeof(Forms), "Xamarin.ShowActionSheet", (p, a) => Screen.OnActionSheet(a));
        }
    }

    class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// Gives an empty dictionary here; on Android it holds the Device.Styles entries such as
        /// TitleStyle and BodyStyle, so those style keys find nothing in this stub.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Device.PlatformServices on the host's main thread.</summary>
    class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !Host.IsMainThread;
        /// <summary>
        /// Always Light here; Android reports Dark when the system's dark theme is on.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;
        public void BeginInvokeOnMainThread(Action action) => Host.Post(action);
        public void StartTimer(TimeSpan interval, Func<bool> callback) { Host.EnsureStarted(); Host.Looper.StartTimer(interval, callback); }
        public Ticker CreateTicker() => new MainTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) =>
            string.Concat(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
            size == NamedSize.Micro ? 10 : size == NamedSize.Small ? 14 : size == NamedSize.Medium ? 17 : size == NamedSize.Large ? 22 : 14;
        /// <summary>
        /// Every name gives Color.Default here; on Android a known system colour name gives that
        /// colour.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;
        /// <summary>
        /// The token is not passed on, so cancelling does not stop the download here, unlike
        /// Android.
        /// </summary>
        public async Task<System.IO.Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            await new HttpClient().GetStreamAsync(uri);
        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStore();
        /// <summary>
        /// Only logs the Uri here; Android starts an activity, such as the browser, to open it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Host.Write("[host] open " + uri);
        public void QuitApplication() => Host.Kill();
        /// <summary>
        /// Every view measures 0 by 0 here; Android measures the native view, so views sized by
        /// their content get no size.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
    }

    /// <summary>The app's private file store (Forms keeps its image cache there): a folder under HOME.</summary>
    class AppStore : IIsolatedStorageFile
    {
        static string Full(string path) =>
            System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), ".briteren", "store", path);
        public Task CreateDirectoryAsync(string path) => Task.FromResult(System.IO.Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(System.IO.Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(System.IO.File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult<DateTimeOffset>(System.IO.File.GetLastWriteTime(Full(path)));
        public Task<System.IO.Stream> OpenFileAsync(string path, System.IO.FileMode mode, System.IO.FileAccess access) =>
            OpenFileAsync(path, mode, access, System.IO.FileShare.Read);
        public Task<System.IO.Stream> OpenFileAsync(string path, System.IO.FileMode mode, System.IO.FileAccess access, System.IO.FileShare share) =>
            Task.FromResult<System.IO.Stream>(new System.IO.FileStream(Full(path), mode, access, share));
    }

    /// <summary>Animation frames every 16 ms on the main thread.</summary>
    class MainTicker : Ticker
    {
        Timer timer;
        protected override void EnableTimer() =>
            timer = new Timer(_ => Host.Post(() => SendSignals()), null, 16, 16);
        protected override void DisableTimer() { timer?.Dispose(); timer = null; }
    }

    /// <summary>What the activity shows: the app's top modal page or main page, down to the current tab or pushed page.</summary>
    static class Screen
    {
        static Application app;
        static List<Page> shown = new List<Page>();
        static readonly ConditionalWeakTable<Page, object> watched = new ConditionalWeakTable<Page, object>();
        static readonly ConditionalWeakTable<Page, object> renderers = new ConditionalWeakTable<Page, object>();

        /// <summary>
        /// A typed line: a tab's number or title selects it; "back" is the back button; "show" prints the page
        /// on top and "set n value" sets its field n.
        /// </summary>
        static void Command(string line)
        {
            var words = line.Split(new[] { ' ' }, 3);
            if (Is(line, "show"))
            {
                Show();
                return;
            }
            if (words.Length == 3 && Is(words[0], "set") && int.TryParse(words[1], out var field))
            {
                Set(field, words[2]);
                return;
            }
            // A modal page is popped without its OnBackButtonPressed being asked, and a back the
            // main page doesn't handle does nothing; on Android the top modal page is asked first,
            // and an unhandled back goes to the activity, which closes.
            if (line == "back")
            {
                if (app?.MainPage?.Navigation.ModalStack.Count > 0) app.MainPage.Navigation.PopModalAsync();
                else app?.MainPage?.SendBackButtonPressed();
                return;
            }
            var all = Chain().OfType<TabbedPage>().ToList();
            var tabs = all.LastOrDefault(t => t.Children.Any(c => string.Equals(c.Title, line, StringComparison.OrdinalIgnoreCase))) ?? all.FirstOrDefault();
            var tab = tabs?.Children.FirstOrDefault(c => string.Equals(c.Title, line, StringComparison.OrdinalIgnoreCase))
                ?? (int.TryParse(line, out var n) && n >= 1 && n <= tabs?.Children.Count ? tabs.Children[n - 1] : null);
            if (tab != null) tabs.CurrentPage = tab;
            else if (!Tap(Chain().LastOrDefault(), line)) Host.Write("[host] nothing to tap for '" + line + "'");
        }

        static bool Is(string a, string b) => string.Equals(a?.Trim(), b, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Taps the button, tappable label, table cell (or a button in one) or list row on the page whose
        /// text is the given one; a list row is found by any text it shows.
        /// </summary>
        static bool Tap(Element e, string text)
        {
            switch (e)
            {
                case Button b when Is(b.Text, text):
                    ((IButtonController)b).SendClicked();
                    return true;
                case Label label when Is(label.Text, text) && label.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    label.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(label);
                    return true;
                case TableView t:
                    var cells = t.Root.SelectMany(section => section).ToList();
                    var cell = cells.OfType<TextCell>().FirstOrDefault(c => Is(c.Text, text));
                    if (cell == null) return cells.OfType<ViewCell>().Any(c => Tap(c.View, text));
                    typeof(Cell).GetMethod("OnTapped", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(cell, null);
                    return true;
                case ListView l:
                    var items = (l.ItemsSource ?? new object[0]).Cast<object>().ToList();
                    int row = items.FindIndex(i => Shows(i, text));
                    if (row < 0) return false;
                    l.NotifyRowTapped(row, null);
                    return true;
                case SelectableItemsView v:
                    var item = (v.ItemsSource ?? new object[0]).Cast<object>().FirstOrDefault(i => Shows(i, text));
                    if (item == null) return false;
                    v.SelectedItem = item;
                    return true;
            }
            return e != null && ((IElementController)e).LogicalChildren.Any(c => Tap(c, text));
        }

        /// <summary>True when the item's own text, or one of its texts, is the given one.</summary>
        static bool Shows(object item, string text) => Is(item.ToString(), text) || Texts(item).Any(t => Is(t, text));

        static IEnumerable<string> Texts(object item) =>
            item.GetType().GetProperties().Where(p => p.PropertyType == typeof(string) && p.GetIndexParameters().Length == 0)
                .Select(p => p.GetValue(item) as string).Where(t => !string.IsNullOrEmpty(t));

        /// <summary>The fields the last show numbered.</summary>
        static List<Element> fields = new List<Element>();

        /// <summary>Prints what the page on top shows, one line an item; each field that can be set gets its number.</summary>
        static void Show()
        {
            var page = Chain().LastOrDefault();
            fields = new List<Element>();
            if (page == null) return;
            Host.Write("[show] " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : " \"" + page.Title + "\""));
            foreach (var line in Lines(page))
                Host.Write("  " + line);
        }

        static string Field(Element e, string text)
        {
            fields.Add(e);
            return "(" + fields.Count + ") " + text;
        }

        static string OnOff(bool on) => on ? "on" : "off";

        static IEnumerable<string> Text(string text) => string.IsNullOrWhiteSpace(text) ? new string[0] : new[] { text };

        /// <summary>What an element and the elements in it show, a line each; a hidden view shows nothing.</summary>
        static IEnumerable<string> Lines(Element e)
        {
            if (e is VisualElement visual && !visual.IsVisible) return new string[0];
            switch (e)
            {
                case Label l: return Text(l.Text ?? string.Concat(l.FormattedText?.Spans.Select(x => x.Text) ?? new string[0]));
                case Button b: return string.IsNullOrWhiteSpace(b.Text) ? new string[0] : new[] { "[" + b.Text + "]" };
                case Entry entry: return new[] { Field(entry, entry.Placeholder + ": " + entry.Text) };
                case EntryCell cell: return new[] { Field(cell, cell.Label + ": " + cell.Text) };
                case Switch s: return new[] { Field(s, OnOff(s.IsToggled)) };
                case SwitchCell cell: return new[] { Field(cell, cell.Text + ": " + OnOff(cell.On)) };
                case CheckBox c: return new[] { Field(c, OnOff(c.IsChecked)) };
                case TextCell cell: return Text(cell.Text + (string.IsNullOrEmpty(cell.Detail) ? "" : " - " + cell.Detail));
                case DatePicker d: return new[] { Field(d, d.Date.ToString("yyyy-MM-dd")) };
                case TimePicker t: return new[] { Field(t, t.Time.ToString(@"hh\:mm")) };
                case ProgressBar p: return new[] { "progress " + Math.Round(p.Progress * 100) + " %" };
                case ChartView c: return new[] { "chart " + string.Join("  ", (c.Chart?.Entries ?? new Microcharts.Entry[0]).Select(x => x.Label + "=" + x.Value)) };
                case ViewCell cell: return Lines(cell.View);
                case TableView t: return t.Root.SelectMany(section => Text(section.Title).Concat(section.SelectMany(Lines)));
                case ListView l: return ((ITemplatedItemsView<Cell>)l).TemplatedItems.Select(cell => Row(Lines(cell), cell.BindingContext));
                case ItemsView v: return (v.ItemsSource ?? new object[0]).Cast<object>().Select(i => Row(Item(v, i), i));
            }
            return ((IElementController)e).LogicalChildren.SelectMany(Lines);
        }

        /// <summary>What an item of a collection view shows through its template.</summary>
        static IEnumerable<string> Item(ItemsView v, object item)
        {
            var template = v.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, v) : v.ItemTemplate;
            if (!(template?.CreateContent() is View view)) return new string[0];
            view.BindingContext = item;
            return Lines(view);
        }

        /// <summary>A list row: what its template shows, else the item's own texts.</summary>
        static string Row(IEnumerable<string> shown, object item)
        {
            var texts = shown.ToList();
            if (texts.Count == 0 && item != null)
                texts = Texts(item).DefaultIfEmpty(item.ToString()).ToList();
            return "- " + string.Join(" | ", texts);
        }

        /// <summary>Sets field n of the last show as a person would; a value the field can't take changes nothing.</summary>
        static void Set(int n, string value)
        {
            if (n < 1 || n > fields.Count)
            {
                Host.Write("[host] no field " + n + " (type show)");
                return;
            }
            bool? on = Is(value, "on") ? true : Is(value, "off") ? false : (bool?)null;
            switch (fields[n - 1])
            {
                case Entry entry: entry.Text = value; entry.SendCompleted(); break;
                case EntryCell cell: cell.Text = value; cell.SendCompleted(); break;
                case Switch s when on != null: s.IsToggled = on.Value; break;
                case SwitchCell cell when on != null: cell.On = on.Value; break;
                case CheckBox c when on != null: c.IsChecked = on.Value; break;
                case DatePicker d when DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date):
                    d.Date = date;
                    break;
                case TimePicker t when TimeSpan.TryParseExact(value, @"h\:mm", CultureInfo.InvariantCulture, out var time) && time < TimeSpan.FromDays(1):
                    t.Time = time;
                    break;
                default:
                    Host.Write("[host] field " + n + " can't take '" + value + "'");
                    return;
            }
            Host.Write("  -> " + value);
        }

        internal static void Load(Application application)
        {
            Host.Command = Command;
            app = application;
            shown = new List<Page>();
            app.PropertyChanged += (s, e) => { if (e.PropertyName == "MainPage") Changed(); };
            app.ModalPushed += (s, e) => Changed();
            app.ModalPopped += (s, e) => Changed();
        }

        static void Changed() => Host.Post(Update);

        internal static List<Page> Chain()
        {
            var chain = new List<Page>();
            if (app == null) return chain;
            var modal = app.MainPage?.Navigation.ModalStack;
            var page = modal != null && modal.Count > 0 ? modal[modal.Count - 1] : app.MainPage;
            while (page != null)
            {
                chain.Add(page);
                page = page is IPageContainer<Page> c ? c.CurrentPage : page is FlyoutPage f ? f.Detail : null;
            }
            return chain;
        }

        /// <summary>Disappearing for the pages that left the screen, appearing for those now on it.</summary>
        internal static void Update()
        {
            var now = Chain();
            foreach (var p in shown.Where(p => !now.Contains(p)).Reverse()) p.SendDisappearing();
            var old = shown;
            shown = now;
            foreach (var p in now.Where(p => !old.Contains(p)))
            {
                Watch(p);
                p.IsPlatformEnabled = true;
                Host.Write("[page] " + p.GetType().Name + (string.IsNullOrEmpty(p.Title) ? "" : " \"" + p.Title + "\""));
                lock (Host.Shown) Host.Shown.Add(p.GetType().Name);
                p.SendAppearing();
                // Here the renderer is made after Appearing has been sent; on Android a page's
                // renderer, and its OnElementChanged, come before the page appears.
                Render(p);
                if (p is TabbedPage t)
                    Host.Write("[tabs] " + string.Join("  ", t.Children.Select((c, i) => (i + 1) + ") " + c.Title)) + "  (type a tab number or title, a button, cell or list item text, back, show or set)");
            }
        }

        static void Watch(Page p)
        {
            if (watched.TryGetValue(p, out _)) return;
            watched.Add(p, null);
            if (p is NavigationPage n)
            {
                n.Pushed += (s, e) => Changed();
                n.Popped += (s, e) => Changed();
                n.PoppedToRoot += (s, e) => Changed();
            }
            p.PropertyChanged += (s, e) => { if (e.PropertyName == "CurrentPage" || e.PropertyName == "Detail") Changed(); };
        }

        static Dictionary<Type, Type> exported;

        /// <summary>Creates the ExportRenderer'd renderer of a page the first time it is shown.</summary>
        static void Render(Page page)
        {
            if (exported == null)
                exported = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                    .SelectMany(a => a.GetCustomAttributes<ExportRendererAttribute>())
                    .GroupBy(a => a.Handler).ToDictionary(g => g.Key, g => g.Last().Target);
            // A page with no exported renderer gets none here; on Android every page gets a
            // default renderer.
            if (renderers.TryGetValue(page, out _) || !exported.TryGetValue(page.GetType(), out var type)) return;
            var renderer = (Xamarin.Forms.Platform.Android.PageRenderer)Activator.CreateInstance(type, Forms.Context);
            renderers.Add(page, renderer);
            renderer.SetElement(page);
        }

        internal static void OnAlert(AlertArguments a)
        {
            var alert = new Alert { Title = a.Title, Message = a.Message, Buttons = new[] { a.Accept, a.Cancel }.Where(b => b != null).ToArray() };
            lock (Host.Alerts) Host.Alerts.Add(alert);
            // An alert with only a cancel button is answered false at once, without waiting; on
            // Android the task ends only when the user closes the alert.
            if (a.Accept == null)
            {
                Host.Write("[alert] " + alert + " [" + a.Cancel + "]");
                a.SetResult(false);
                return;
            }
            Answer(alert, n => a.SetResult(n == 0), () => Host.Answers.TryDequeue(out var v)
                ? (v is bool b ? (b ? 0 : 1) : Array.IndexOf(alert.Buttons, v as string)) : 1);
        }

        internal static void OnActionSheet(ActionSheetArguments a)
        {
            var buttons = (a.Buttons ?? new string[0]).Concat(new[] { a.Destruction, a.Cancel }).Where(b => b != null).ToArray();
            var alert = new Alert { Title = a.Title, Buttons = buttons };
            lock (Host.Alerts) Host.Alerts.Add(alert);
            Answer(alert, n => a.SetResult(n >= 0 ? buttons[n] : a.Cancel), () => Host.Answers.TryDequeue(out var v) ? Array.IndexOf(buttons, v as string) : -1);
        }

        static void Answer(Alert alert, Action<int> result, Func<int> queued)
        {
            Action<int> done = n => { alert.Answer = n >= 0 ? alert.Buttons[n] : null; result(n); };
            if (Host.Interactive)
                Host.Ask(alert.Title, alert.Message, alert.Buttons, done);
            else
            {
                int n = queued();
                Host.Write("[alert] " + alert + " -> " + (n >= 0 ? alert.Buttons[n] : "(cancel)"));
                done(n);
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class PageRenderer : global::Android.Views.ViewGroup
    {
        public PageRenderer(Context context) : base(context) { }

        public Page Element { get; private set; }

        public void SetElement(Page element)
        {
            var old = Element;
            Element = element;
            OnElementChanged(new ElementChangedEventArgs<Page>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Page> e) { }
    }

    public class FormsAppCompatActivity : global::Android.Support.V7.App.AppCompatActivity
    {
        Application application;
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected override void OnCreate(Bundle savedInstanceState) => base.OnCreate(savedInstanceState);

        /// <summary>Makes the app current and puts its main page on screen.</summary>
        protected void LoadApplication(Application application)
        {
            this.application = application;
            Application.Current = application;
            Screen.Load(application);
            Screen.Update();
        }

        protected override void OnStart()
        {
            base.OnStart();
            application?.SendStart();
        }

        /// <summary>
        /// Resume is sent on each OnResume here, so a launch gives the app OnStart and then
        /// OnResume; Xamarin.Forms on Android sends Resume only when the activity returns after a
        /// pause or stop.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            application?.SendResume();
        }

        protected override void OnActivityResult(int requestCode, global::Android.App.Result resultCode, Intent data) =>
            base.OnActivityResult(requestCode, resultCode, data);
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>
        /// Keeps nothing here; Xamarin.Essentials' Init records the activity that its APIs use.
        /// </summary>
        public static void Init(global::Android.App.Activity activity, Bundle bundle) { }

        /// <summary>
        /// Does nothing here; in Xamarin.Essentials it completes the pending permission requests
        /// with the user's answers.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults) { }
    }
}
