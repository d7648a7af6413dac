// Stand-in for the Android system around the app: the UI thread's looper, the activity manager, the
// console as screen and keyboard, and the process. Launchers and tests drive a run through Host.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;

namespace Android.StandIn
{
    /// <summary>One thread running a queue of messages, like Android's main looper.</summary>
    public sealed class Looper
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly List<Timer> timers = new List<Timer>();
        public readonly Thread Thread;
        public DateTime LastBusy = DateTime.UtcNow;

        public Looper()
        {
            Thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        public bool Running => !queue.IsAddingCompleted;

        void Loop()
        {
            foreach (var a in queue.GetConsumingEnumerable())
            {
                try { a(); }
                catch (Exception e) { Host.Write("[host] uncaught on main thread: " + e); }
                LastBusy = DateTime.UtcNow;
            }
        }

        public void Post(Action a)
        {
            try { queue.Add(a); } catch (InvalidOperationException) { }
        }

        public void StartTimer(TimeSpan every, Func<bool> callback)
        {
            Timer t = null;
            lock (timers)
            {
                if (!Running) return;
                t = new Timer(_ => Post(() =>
                {
                    if (t != null && !callback()) { lock (timers) timers.Remove(t); t.Dispose(); }
                }));
                timers.Add(t);
            }
            t.Change(every, every);
        }

        public void Quit()
        {
            lock (timers) { foreach (var t in timers) t.Dispose(); timers.Clear(); }
            queue.CompleteAdding();
        }
    }

    /// <summary>A DisplayAlert or DisplayActionSheet the app showed.</summary>
    public class Alert
    {
        public string Title, Message;
        public string[] Buttons;
        public string Answer;
        public override string ToString() => Title + ": " + Message;
    }

    /// <summary>A StartActivityForResult to an app outside this one (crop, camera, gallery), waiting for its answer.</summary>
    public class PendingResult
    {
        public Activity From;
        public Intent Intent;
        public int RequestCode;
        public void Reply(Result result, Intent data = null) => Host.Post(() => From.DeliverResult(RequestCode, result, data));
    }

    public static class Host
    {
        static Looper looper;
        static readonly object gate = new object();

        /// <summary>True when a person answers dialogs at the console (the launcher); tests leave it false.</summary>
        public static bool Interactive;
        /// <summary>Answers for DisplayAlert (bool or button text) and DisplayActionSheet (button text), in order.</summary>
        public static readonly ConcurrentQueue<object> Answers = new ConcurrentQueue<object>();
        public static readonly List<Alert> Alerts = new List<Alert>();
        public static readonly List<AlertDialog> Dialogs = new List<AlertDialog>();
        public static readonly List<Intent> Intents = new List<Intent>();
        public static readonly List<Activity> Activities = new List<Activity>();
        public static readonly List<PendingResult> PendingResults = new List<PendingResult>();
        /// <summary>Raised with each request for a result that an app outside this one is to answer.</summary>
        public static event Action<PendingResult> ResultRequested;
        /// <summary>Type names of the pages shown, in order.</summary>
        public static readonly List<string> Shown = new List<string>();
        public static Action<string> Output = Console.WriteLine;

        /// <summary>Set when the app ended its process (Process.KillProcess); a test host is not killed.</summary>
        public static volatile bool Killed;
        public static event Action Exited;

        public static Looper Looper => looper;
        /// <summary>The pages on screen, outermost first (main or modal page down to the current tab or pushed page).</summary>
        public static Xamarin.Forms.Page[] OnScreen() => Run(() => Xamarin.Forms.Screen.Chain().ToArray());
        public static bool IsMainThread => looper != null && Thread.CurrentThread == looper.Thread;

        public static void Write(string line)
        {
            try { Output?.Invoke(line); } catch { }
        }

        /// <summary>Starts a fresh main thread; an earlier one ends with its timers.</summary>
        public static void Start()
        {
            lock (gate)
            {
                looper?.Quit();
                looper = new Looper();
                Killed = false;
            }
            var home = System.Environment.GetEnvironmentVariable("HOME");
            if (!string.IsNullOrEmpty(home))
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(home, "Documents"));
        }

        internal static void EnsureStarted()
        {
            if (looper == null) Start();
        }

        /// <summary>Queues work for the main thread; after the process ended it is dropped.</summary>
        public static void Post(Action a)
        {
            EnsureStarted();
            looper.Post(a);
        }

        /// <summary>Runs code on the main thread and waits for it.</summary>
        public static T Run<T>(Func<T> f)
        {
            if (IsMainThread) return f();
            if (looper != null && !looper.Running) throw new InvalidOperationException("the app's main loop has ended");
            T result = default; Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { result = f(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                if (!done.Wait(TimeSpan.FromSeconds(30))) throw new TimeoutException("main thread busy");
            }
            if (error != null) throw new TargetInvocationException(error);
            return result;
        }

        public static void Run(Action a) => Run<object>(() => { a(); return null; });

        /// <summary>The activity the manifest marks MainLauncher in the given assembly.</summary>
        public static Type MainLauncher(Assembly app) =>
            app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

        /// <summary>Starts a fresh main thread and the given activity on it with an empty intent, as the launcher does.</summary>
        public static Activity Launch(Type activity)
        {
            Start();
            var intent = new Intent(null, activity);
            lock (Intents) Intents.Add(intent);
            return Run(() => Create(intent));
        }

        internal static Activity Create(Intent intent, Activity caller = null, int requestCode = -1)
        {
            var a = (Activity)Activator.CreateInstance(intent.Type, true);
            a.Intent = intent;
            a.Caller = caller; a.RequestCode = requestCode;
            lock (Activities) Activities.Add(a);
            Write("[host] activity " + intent.Type.Name);
            a.PerformCreate();
            return a;
        }

        internal static void StartActivity(Context from, Intent intent, int requestCode = -1)
        {
            lock (Intents) Intents.Add(intent);
            if (intent.Type != null)
            {
                Post(() => Create(intent, from as Activity, requestCode));
                return;
            }
            Write("[host] intent " + intent.Action);
            if (requestCode >= 0 && from is Activity a)
            {
                var r = new PendingResult { From = a, Intent = intent, RequestCode = requestCode };
                lock (PendingResults) PendingResults.Add(r);
                ResultRequested?.Invoke(r);
            }
        }

        /// <summary>Process.KillProcess: the main loop ends; the launcher then exits.</summary>
        public static void Kill()
        {
            Write("[host] process killed");
            Killed = true;
            looper?.Quit();
            Exited?.Invoke();
        }

        /// <summary>Blocks until the main loop ended, or the timeout passed.</summary>
        public static bool WaitForExit(TimeSpan timeout)
        {
            var l = looper;
            return l == null || l.Thread.Join(timeout);
        }

        // ---- the console as screen and keyboard ----
        static bool listening;
        static Action<string> waiting;
        static Action<string> command;
        static readonly Queue<string> typed = new Queue<string>();
        public static volatile bool InputEnded;

        /// <summary>What the phone or the watch does with a typed line before it taps the screen; true when it took the line.</summary>
        public static Func<string, bool> Outside;

        /// <summary>What a typed line does when no dialog waits for it (taps on the screen).</summary>
        public static Action<string> Command
        {
            get => command;
            set { command = value; Dispatch(); }
        }

        /// <summary>Hands typed lines to the dialog on show, else to Command; keeps them until either exists.</summary>
        static void Dispatch()
        {
            while (true)
            {
                string line; Action<string> w;
                lock (typed)
                {
                    if (typed.Count == 0 && !InputEnded) return;
                    if (typed.Count == 0) { w = waiting; waiting = null; w?.Invoke(null); return; }
                    if (waiting == null && command == null) return;
                    line = typed.Dequeue();
                    w = waiting; waiting = null;
                }
                if (w != null) w(line);
                else if (line.Length > 0 && Outside?.Invoke(line) != true) Post(() => command?.Invoke(line));
            }
        }

        /// <summary>Starts the console reader (once); each line answers the dialog on show, or is a command.</summary>
        public static void ListenToConsole()
        {
            lock (gate)
            {
                if (listening) return;
                listening = true;
            }
            new Thread(() =>
            {
                string l;
                while ((l = Console.ReadLine()) != null)
                {
                    lock (typed) typed.Enqueue(l.Trim());
                    Dispatch();
                }
                InputEnded = true;
                Dispatch();
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Shows a choice on the console and takes the typed number or text; the choice (index, or -1
        /// when the input ended) is delivered on the main thread.
        /// </summary>
        internal static void Ask(string title, string message, string[] options, Action<int> chosen)
        {
            Write("[dialog] " + title + (string.IsNullOrEmpty(message) ? "" : "\n  " + message));
            for (int i = 0; i < options.Length; i++) Write("  " + (i + 1) + ") " + options[i]);
            Action<string> take = null;
            take = l =>
            {
                if (l == null) { Post(() => chosen(-1)); return; }
                int n = Array.FindIndex(options, o => string.Equals(o, l, StringComparison.OrdinalIgnoreCase));
                if (n < 0 && int.TryParse(l, out var k) && k >= 1 && k <= options.Length) n = k - 1;
                if (n >= 0) { Write("  -> " + options[n]); Post(() => chosen(n)); return; }
                Write("  type 1-" + options.Length);
                lock (typed) waiting = take;
            };
            lock (typed) waiting = take;
            Dispatch();
        }
    }
}
