// The stand-in Android device: one UI thread, a screen printed on the terminal, and touch and
// fingerprint sensor read from lines of text ("tap NAME", "type NAME TEXT", "finger good|bad").
// It is not an Android device or emulator.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Support.V4.Hardware.Fingerprint;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Android
{
    public static class Phone
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static readonly Thread ui = new Thread(Loop) { IsBackground = true };
        internal static readonly List<AlertDialog> Dialogs = new List<AlertDialog>();
        internal static Xamarin.Forms.Application App;
        internal static AlertArguments Alert;

        /// <summary>What the screen shows now, as last printed.</summary>
        public static string Screen { get; private set; } = "";

        static Phone()
        {
            Console.InputEncoding = Console.OutputEncoding = new UTF8Encoding(false);
            ui.Start();
        }

        internal static bool OnUiThread => Thread.CurrentThread == ui;

        internal static void Post(Action action) => queue.Add(action);

        /// <summary>Starts the activity on the UI thread, as Android does, with a clear screen.</summary>
        public static void Start(Activity activity) => Run(() =>
        {
            Dialogs.Clear();
            Alert = null;
            activity.OnCreate(null);
        });

        /// <summary>Takes input lines until "quit" or the end of input.</summary>
        public static void Run(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()?.Trim()) != null && line != "quit")
                if (line != "")
                    Input(line);
        }

        public static void Input(string line) => Run(() =>
        {
            string[] words = line.Split(new[] { ' ' }, 3);
            string name = words.Length > 1 ? words[1] : "";
            if (words[0] == "tap" && Tap(name)
                || words[0] == "type" && Type(name, words.Length > 2 ? words[2] : "")
                || words[0] == "finger" && FingerprintManagerCompat.Touch(name == "good"))
                return;
            Console.WriteLine("? " + line + "  (tap NAME | type NAME TEXT | finger good|bad | quit)");
        });

        static bool Type(string name, string text)
        {
            if (!PageViews().TryGetValue(name, out View view) || !(view is Entry entry))
                return false;
            entry.Text = text;
            return true;
        }

        /// <summary>An alert or dialog takes the taps while it shows, as a modal one does.</summary>
        static bool Tap(string name)
        {
            if (Alert != null)
            {
                AlertArguments alert = Alert;
                if (name != alert.Accept && name != alert.Cancel)
                    return false;
                Alert = null;
                alert.SetResult(name == alert.Accept);
                return true;
            }
            if (Dialogs.Count > 0)
            {
                Views.View button = Dialogs.Last().View.All().FirstOrDefault(v => v.IdName == name);
                button?.PerformClick();
                return button != null;
            }
            if (!PageViews().TryGetValue(name, out View view) || !(view is Xamarin.Forms.Button b) || !b.IsEnabled)
                return false;
            ((IButtonController)b).SendClicked();
            return true;
        }

        /// <summary>Runs the action on the UI thread, as the host calls the app, waits for it and prints the screen.</summary>
        public static void Run(Action action)
        {
            var done = new ManualResetEventSlim();
            Post(() =>
            {
                try { action(); }
                finally { Render(true); done.Set(); }
            });
            done.Wait();
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            foreach (Action action in queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e) { Console.WriteLine("E/AndroidRuntime: " + e); }
                Render(false);
            }
        }

        static Page CurrentPage => App?.MainPage is NavigationPage navigation ? navigation.CurrentPage : App?.MainPage;

        /// <summary>The current page's named views, by the names its XAML gives them.</summary>
        static Dictionary<string, View> PageViews()
        {
            Page page = CurrentPage;
            return page == null ? new Dictionary<string, View>()
                : page.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => f.GetValue(page) is View).ToDictionary(f => f.Name, f => (View)f.GetValue(page));
        }

        /// <summary>Prints the screen when it changed, or always after an input.</summary>
        static void Render(bool always)
        {
            var screen = new StringBuilder("[" + CurrentPage?.GetType().Name + "]\n");
            foreach (KeyValuePair<string, View> view in PageViews())
            {
                if (view.Value is Label label)
                    screen.Append(view.Key + ": " + label.Text + "\n");
                else if (view.Value is Xamarin.Forms.Button button)
                    screen.Append(view.Key + ": <" + button.Text + ">" + (button.IsEnabled ? "" : " (disabled)") + "\n");
                else if (view.Value is Entry entry)
                    screen.Append(view.Key + ": [" + entry.Text + "] (" + entry.Placeholder + ")\n");
            }
            foreach (AlertDialog dialog in Dialogs)
            {
                screen.Append("[dialog]\n");
                foreach (Views.View view in dialog.View.All().Where(v => v.IdName != null))
                    screen.Append(view.IdName + ": " + (view is Widget.Button ? "<" + ((Widget.Button)view).Text + ">" : ((Widget.TextView)view).Text) + "\n");
            }
            if (Alert != null)
                screen.Append("[alert] " + Alert.Title + " " + Alert.Message + (Alert.Accept == null ? "" : " <" + Alert.Accept + ">") + " <" + Alert.Cancel + ">\n");
            if (always || screen.ToString() != Screen)
            {
                Screen = screen.ToString();
                Console.WriteLine(Screen);
            }
        }

        /// <summary>Brings await continuations back to the UI thread, as Android's main looper does.</summary>
        class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback callback, object state) => Phone.Post(() => callback(state));
        }
    }
}
