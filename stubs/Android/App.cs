// Stand-in for Mono.Android's Android.App: activities, services, dialogs and the attributes the head uses.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.StandIn;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Label { get; set; }
        public string Permission { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        internal Activity Caller;
        internal int RequestCode;
        public Intent Intent { get; set; }
        /// <summary>
        /// Setting it only stores the value here; Android also turns the screen to the requested
        /// orientation.
        /// </summary>
        public ScreenOrientation RequestedOrientation { get; set; }
        public bool IsFinishing { get; private set; }
        /// <summary>The layout SetContentView put on screen, if any.</summary>
        public View ContentView { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        internal void PerformCreate()
        {
            OnCreate(null);
            if (IsFinishing) return;
            OnStart();
            OnResume();
        }

        internal void DeliverResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        /// <summary>
        /// Finish here only sets IsFinishing and logs; Android also destroys the activity and
        /// returns any result to the one that started it.
        /// </summary>
        public void Finish()
        {
            IsFinishing = true;
            Host.Write("[host] finish " + GetType().Name);
        }

        public void StartActivityForResult(Intent intent, int requestCode) => Host.StartActivity(this, intent, requestCode);
        public void SetContentView(int layoutResID) => ContentView = LayoutInflater.From(this).Inflate(layoutResID, null);
        public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById<T>(id);
        public void RunOnUiThread(Action action) => Host.Post(action);
    }

    public class Service : Context
    {
        public virtual void OnCreate() { }
        public virtual void OnDestroy() { }
        /// <summary>
        /// OnBind gives null by default here; in Android's Service it is abstract, so every service
        /// must override it.
        /// </summary>
        public virtual IBinder OnBind(Intent intent) => null;
        public virtual bool OnUnbind(Intent intent) => false;
    }

    public class PendingIntent : Java.Lang.Object { }

    public class ActivityManager : Java.Lang.Object
    {
        /// <summary>Null: the notification listener is not running until the user allows it in settings.</summary>
        public PendingIntent GetRunningServiceControlPanel(ComponentName service) => null;
    }

    public class Notification : Java.Lang.Object
    {
        public string TickerText { get; set; }
        /// <summary>Milliseconds since 1970.</summary>
        public long When { get; set; }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public class AlertDialog : Java.Lang.Object
    {
        EventHandler<DialogClickEventArgs> positive, negative;
        public string Title { get; private set; }
        public View View { get; private set; }
        public bool Cancelable { get; private set; }
        public string PositiveText { get; private set; }
        public string NegativeText { get; private set; }
        public bool IsShowing { get; private set; }

        /// <summary>The dialog's text: the text views of its view that have no id.</summary>
        public string Message => string.Join(" ", Views().Where(v => v.Id == 0).Select(v => v.Text));
        /// <summary>Text views with an id, which the user can tap (links).</summary>
        public TextView[] Links => Views().Where(v => v.Id != 0).ToArray();
        IEnumerable<TextView> Views() => View == null ? new TextView[0] : View.All().OfType<TextView>();

        /// <summary>Presses a button, on the main thread, as a user's tap does.</summary>
        public void Press(bool positiveButton) => Host.Post(() => Click(positiveButton ? positive : negative, positiveButton ? -1 : -2));

        void Click(EventHandler<DialogClickEventArgs> handler, int which)
        {
            IsShowing = false;
            handler?.Invoke(this, new DialogClickEventArgs(which));
        }

        /// <summary>
        /// Show is private here, so a dialog from Create can't be shown on its own; Android's
        /// AlertDialog.Show is public.
        /// </summary>
        void Show()
        {
            IsShowing = true;
            lock (Host.Dialogs) Host.Dialogs.Add(this);
            if (!Host.Interactive)
            {
                Host.Write("[dialog] " + Title);
                return;
            }
            var links = Links;
            var options = new[] { PositiveText, NegativeText }.Concat(links.Select(l => l.Text)).ToArray();
            Host.Ask(Title, Message, options, n =>
            {
                if (n == 0 || n == 1) Click(n == 0 ? positive : negative, n == 0 ? -1 : -2);
                else if (n > 1) { IsShowing = false; links[n - 2].PerformClick(); }
            });
        }

        public class Builder
        {
            readonly Context context;
            readonly AlertDialog dialog = new AlertDialog();
            public Builder(Context context) { this.context = context; }
            public Builder SetCancelable(bool cancelable) { dialog.Cancelable = cancelable; return this; }
            public Builder SetTitle(int resId) { dialog.Title = context.Resources.GetText(resId); return this; }
            public Builder SetView(View view) { dialog.View = view; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.PositiveText = text; dialog.positive = handler; return this;
            }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.NegativeText = text; dialog.negative = handler; return this;
            }
            public AlertDialog Create() => dialog;
            public AlertDialog Show() { dialog.Show(); return dialog; }
        }
    }
}
