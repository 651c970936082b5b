// The device stand-in: plays the phone that runs the Droid app on these machines, which have no Android.
// The phone process reads commands from standard input and hands them to an app process (this program
// with --app) that creates SelneNixApplication, starts the manifest's launcher activity and prints the
// screen after each command; `restart` ends the app process and starts a new one on the same stored data.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using ReactiveUI;
using SelneNix.Droid;

namespace SelneNix.Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Contains("--app"))
            {
                new AppProcess().Run();
                return 0;
            }

            var app = StartAppProcess();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var command = line.Trim();
                if (command == "restart" || command == "quit")
                {
                    app.StandardInput.WriteLine("quit");
                    app.WaitForExit();
                    if (command == "quit")
                        return 0;
                    Console.WriteLine("(restart)");
                    app = StartAppProcess();
                }
                else
                {
                    app.StandardInput.WriteLine(command);
                }
            }
            app.StandardInput.Close();
            app.WaitForExit();
            return 0;
        }

        private static Process StartAppProcess()
        {
            var dll = typeof(Program).Assembly.Location;
            var info = new ProcessStartInfo(Environment.ProcessPath) { RedirectStandardInput = true };
            if (!Path.GetFileNameWithoutExtension(Environment.ProcessPath).Equals(Path.GetFileNameWithoutExtension(dll), StringComparison.OrdinalIgnoreCase))
                info.ArgumentList.Add(dll);
            info.ArgumentList.Add("--app");
            var process = Process.Start(info);
            process.StandardInput.AutoFlush = true;
            return process;
        }
    }

    /// <summary>
    /// One app process: the application, its main looper, and the screen printed after each command.
    /// </summary>
    public class AppProcess
    {
        private int intentsShown;
        private readonly System.Collections.Generic.List<Dialog> shown = new System.Collections.Generic.List<Dialog>();

        public void Run()
        {
            Looper.PrepareMainLooper();
            RxApp.MainThreadScheduler = HandlerScheduler.MainThreadScheduler;

            Dialog.Shown += (sender, e) => shown.Add((Dialog)sender);
            var app = new SelneNixApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            Do(() =>
            {
                app.OnCreate();
                app.StartActivity(new Intent(app, Launcher()));
            });
            Print();

            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length == 0)
                    continue;
                Console.WriteLine("> " + line.Trim());
                Do(() => Execute(line.Trim()));
                Print();
            }
        }

        /// <summary>
        /// Runs the action, then the main looper until the app has settled (no work for a while and
        /// no request in flight); a crash is printed.
        /// </summary>
        private static void Do(Action action)
        {
            try
            {
                action();
                var deadline = DateTime.UtcNow.AddSeconds(20);
                bool busy;
                do
                {
                    busy = Xamarin.Android.Net.AndroidClientHandler.InFlight > 0;
                    Looper.MainLooper.RunUntilIdle(TimeSpan.FromMilliseconds(400), TimeSpan.FromSeconds(3));
                }
                while ((busy || Xamarin.Android.Net.AndroidClientHandler.InFlight > 0) && DateTime.UtcNow < deadline);
            }
            catch (Exception exception)
            {
                Console.WriteLine($"! {exception.GetType().Name}: {exception.Message}");
            }
        }

        private static Type Launcher()
        {
            var manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));
            XNamespace android = "http://schemas.android.com/apk/res/android";
            // Only the LAUNCHER category is checked, and it is checked anywhere inside the
            // activity element. Android's launcher also needs the MAIN action in the same intent
            // filter. If no activity has the category, First throws.
            var activity = manifest.Descendants("activity")
                .First(a => a.Descendants("category").Any(c => (string)c.Attribute(android + "name") == "android.intent.category.LAUNCHER"));
            return ActivityType((string)activity.Attribute(android + "name"));
        }

        private static Type ActivityType(string name) =>
            typeof(SelneNixApplication).Assembly.GetTypes()
                .FirstOrDefault(t => typeof(Android.App.Activity).IsAssignableFrom(t) && (t.FullName == name || t.Name == name))
            ?? throw new ArgumentException("No activity " + name);

        private void Execute(string line)
        {
            var parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string Arg(int i) => parts.Length > i ? parts[i] : throw new ArgumentException("Missing argument: " + line);
            switch (parts[0])
            {
                case "tap":
                    var view = Find(Arg(1));
                    if (parts.Length > 2 && view is Android.Webkit.WebView web)
                        web.ClickLink(parts[2]);
                    else if (parts.Length > 2 && view is TextView textView)
                        textView.ClickLink(parts[2]);
                    else if (parts.Length > 2)
                        Row(view, int.Parse(parts[2])).PerformClick();
                    else if (!view.Enabled)
                        Console.WriteLine($"({parts[1]} is disabled)");
                    else
                        view.PerformClick();
                    break;
                case "type":
                    var target = Find(Arg(1));
                    var text = line.Split(' ', 3).ElementAtOrDefault(2) ?? "";
                    var row = Regex.Match(text, @"^(\d+) (.*)$");
                    if (target is RecyclerView && row.Success)
                    {
                        target = Views(Row(target, int.Parse(row.Groups[1].Value))).OfType<EditText>().First();
                        text = row.Groups[2].Value;
                    }
                    ((TextView)target).Text = text;
                    break;
                case "check":
                    Find(Arg(1)).PerformClick();
                    break;
                case "back":
                    Host.Back();
                    break;
                case "up":
                    Host.Up();
                    break;
                case "menu":
                    var menu = Host.Current.OptionsMenu;
                    var item = Enumerable.Range(0, menu?.Size() ?? 0).Select(i => menu.GetItem(i))
                        .First(i => Name(i.ItemId).Equals(Arg(1), StringComparison.OrdinalIgnoreCase) || i.TitleFormatted?.ToString() == Arg(1));
                    Host.Current.OnMenuItemSelected(0, item);
                    break;
                case "dialog":
                    var label = line.Substring("dialog ".Length).Trim();
                    Host.Dialogs.OfType<Android.App.AlertDialog>().Last(d => d.Buttons.Any(b => b.Label == label)).PressButton(label);
                    break;
                case "start":
                    var intent = new Intent(Host.Current ?? Application.Context, ActivityType(Arg(1)));
                    foreach (Match extra in Regex.Matches(line.Substring(line.IndexOf(parts[1]) + parts[1].Length), @"(\w+)=(\S+)"))
                        intent.PutExtra(extra.Groups[1].Value, extra.Groups[2].Value);
                    (Host.Current ?? Application.Context).StartActivity(intent);
                    break;
                case "wait":
                    // The main looper here runs only while a command and its settling are handled,
                    // unlike Android's, which loops for the life of the process. The wait command
                    // runs it for the given number of seconds, parsed with the invariant culture
                    // so a dot is the decimal separator.
                    Looper.MainLooper.Run(TimeSpan.FromSeconds(double.Parse(Arg(1), System.Globalization.CultureInfo.InvariantCulture)));
                    break;
                default:
                    Console.WriteLine("(unknown command; commands: tap ID [ROW | LINK TEXT], type ID TEXT, check ID, back, up, menu ID, dialog LABEL, start ACTIVITY KEY=VALUE..., wait SECONDS, restart, quit)");
                    break;
            }
        }

        private static View Find(string name)
        {
            var id = Application.Context.Resources.GetIdentifier(name, "id", null);
            return Views(Host.Current?.Window.DecorView).FirstOrDefault(v => v.Id == id && v.IsShown)
                ?? throw new ArgumentException($"No view {name} on the screen");
        }

        private static View Row(View list, int row) => ((RecyclerView)list).Holders[row].ItemView;

        private static System.Collections.Generic.IEnumerable<View> Views(View view)
        {
            if (view == null)
                yield break;
            yield return view;
            if (view is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                    foreach (var child in Views(group.GetChildAt(i)))
                        yield return child;
        }

        private static string Name(int id) => id == View.NoId ? null : Application.Context.Resources.GetResourceEntryName(id);

        private void Print()
        {
            var activity = Host.Current;
            Console.WriteLine($"== {activity?.GetType().Name ?? "(no activity)"}");
            if (activity != null)
                PrintTree(activity.Window.DecorView, "  ");
            var menu = activity?.OptionsMenu;
            if (menu != null && menu.Size() > 0)
                Console.WriteLine("  menu: " + string.Join(", ", Enumerable.Range(0, menu.Size()).Select(i => $"{Name(menu.GetItem(i).ItemId)} \"{menu.GetItem(i).TitleFormatted}\"")));
            foreach (var dialog in shown.Where(d => !d.IsShowing).Concat(Host.Dialogs).Distinct())
            {
                var closed = dialog.IsShowing ? "" : " (shown, now closed)";
                if (dialog is Android.App.AlertDialog alert)
                    Console.WriteLine($"  [dialog] {alert.Title} | {alert.Message} | " + string.Join(" ", alert.Buttons.Select(b => $"[{b.Label}]")) + closed);
                else
                    Console.WriteLine("  [HUD] " + string.Join(" ", Views(dialog.ContentView).OfType<TextView>().Select(t => t.Text)) + closed);
            }
            shown.Clear();
            foreach (var intent in Host.OutsideIntents.Skip(intentsShown))
                Console.WriteLine("  [intent] " + intent);
            intentsShown = Host.OutsideIntents.Count;
        }

        private static void PrintTree(View view, string indent)
        {
            if (!view.IsShown)
                return;
            var state = State(view);
            if (state != null)
                Console.WriteLine(indent + state);
            if (view is RecyclerView list)
            {
                for (var row = 0; row < list.Holders.Count; row++)
                    Console.WriteLine($"{indent}  [{row}] " + string.Join("  ", Views(list.Holders[row].ItemView).Where(v => v.IsShown && v != list.Holders[row].ItemView).Select(State).Where(s => s != null)));
                return;
            }
            if (view is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                    PrintTree(group.GetChildAt(i), indent);
        }

        /// <summary>
        /// One view as a line: id name, type, and its text, checked or enabled state; null for an
        /// unnamed view that shows nothing.
        /// </summary>
        private static string State(View view)
        {
            var name = Name(view.Id);
            var value = view switch
            {
                CompoundButton button => $"\"{button.Text}\" {(button.Checked ? "[x]" : "[ ]")}",
                TextView text => string.IsNullOrEmpty(text.Text) && string.IsNullOrEmpty(text.Hint) ? "" : $"\"{text.Text}\"" + (string.IsNullOrEmpty(text.Hint) ? "" : $" hint \"{text.Hint}\""),
                TextInputLayout input => $"\"{input.Hint}\"" + (string.IsNullOrEmpty(input.Error) ? "" : $" error \"{input.Error}\""),
                ProgressBar bar => $"{bar.Progress}",
                ImageView image => image.Drawable?.ToString() ?? "",
                Android.Webkit.WebView web => Shorten(Regex.Replace(web.Data ?? "", "<[^>]*>|\\s+", " ").Trim()),
                _ => ""
            };
            if (name == null && value.Length == 0)
                return null;
            return $"{name ?? "-"} {view.GetType().Name} {value}{(view.Enabled ? "" : " (disabled)")}".TrimEnd();
        }

        private static string Shorten(string text) => text.Length > 120 ? text.Substring(0, 117) + "..." : text;
    }
}
