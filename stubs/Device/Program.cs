// Stand-in for the Android device's screen and touch input (no Android device exists here):
// starts the app's launcher activity as Android would, prints the screen as text and takes
// touches, typing, the back key, the side menu and the network setting as commands, one per
// line from standard input. The device's storage is the folder IM_DEVICE_DIR (default
// <temp>/im-device); the app's personal folder (HOME) is its "data" folder.
//
// Commands: tap N | type N text | pick N k | back | menu | sign N | network wifi|cellular|none
//           | wait | quit   (N is an element's number on the last screen; EOF quits)

using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.OS;
using Android.Runtime;
using Rg.Plugins.Popup.Services;
using SignaturePad.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;
using Environment = System.Environment;

namespace TextDevice
{
    static class Program
    {
        static readonly TimeSpan s_commandIdle = TimeSpan.FromSeconds(30);
        static readonly TimeSpan s_waitIdle = TimeSpan.FromSeconds(60);
        static readonly object s_print = new object();

        static int Main()
        {
            // Before anything else, so the app's personal folder lies inside the device folder.
            var dir = Environment.GetEnvironmentVariable("IM_DEVICE_DIR");
            if (string.IsNullOrEmpty(dir))
            {
                dir = Path.Combine(Path.GetTempPath(), "im-device");
            }

            dir = Path.GetFullPath(dir);
            var home = Path.Combine(dir, "data");
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("IM_DEVICE_DIR", dir);
            Environment.SetEnvironmentVariable("HOME", home);

            // On Android the personal folder always exists. Here .NET names it HOME/Documents and
            // reports it as "" while that folder is missing, so it is made now.
            var personal = Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify);
            if (!string.IsNullOrEmpty(personal))
            {
                Directory.CreateDirectory(personal);
            }

            Console.OutputEncoding = new UTF8Encoding(false);
            return Run();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static int Run()
        {
            DeviceScreen.LinePrinted += Print;
            Start();
            var screen = Show(s_commandIdle);

            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                line = line.TrimEnd('\r');
                if (line.Trim().Length == 0)
                {
                    continue;
                }

                Print("> " + line.Trim());
                if (line.TrimStart().StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }

                var idle = s_commandIdle;
                string error;
                try
                {
                    error = Execute(line, screen, ref idle, out var quit);
                    if (quit)
                    {
                        return 0;
                    }
                }
                catch (Exception ex)
                {
                    Print("[exception] " + Describe(ex));
                    error = null;
                }

                if (error != null)
                {
                    Print("error: " + error);
                    continue;
                }

                screen = Show(idle);
            }

            return 0;
        }

        static void Print(string line)
        {
            lock (s_print)
            {
                Console.Out.WriteLine(line);
                Console.Out.Flush();
            }
        }

        static string Describe(Exception ex)
        {
            while ((ex is TargetInvocationException || ex is AggregateException) && ex.InnerException != null)
            {
                ex = ex.InnerException;
            }

            return ex.GetType().FullName + ": " + ex.Message;
        }

        // Creates the activity marked MainLauncher in the app's head and starts it.
        static void Start()
        {
            try
            {
                var head = Assembly.Load("IncidentManager.Android");
                var type = head.GetTypes().FirstOrDefault(t =>
                    typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                if (type == null)
                {
                    Print("[start failed] no activity with [Activity(MainLauncher = true)] in IncidentManager.Android");
                    return;
                }

                Activity activity = null;
                MainThread.Run(() => activity = (Activity)Activator.CreateInstance(type));
                // Android passes a null saved state to OnCreate on a fresh launch, but this passes
                // an empty Bundle, so app code that tests for null to tell a first start from a
                // restore takes the restore path here.
                activity.PerformCreate(new Bundle());
            }
            catch (Exception ex)
            {
                Print("[start failed] " + Describe(ex));
            }
        }

        // Waits for the app to settle, lets the pages that came on screen appear, and prints
        // the screen.
        static Screen Show(TimeSpan timeout)
        {
            if (!MainThread.WaitIdle(timeout))
            {
                Print("(still busy after " + (int)timeout.TotalSeconds + " s)");
            }

            for (int i = 0; i < 5; i++)
            {
                var changed = false;
                MainThread.Run(() => changed = Screen.UpdateAttachedPages());
                if (!changed)
                {
                    break;
                }

                MainThread.WaitIdle(timeout);
            }

            Screen screen = null;
            MainThread.Run(() => screen = Screen.Read());
            foreach (var text in screen.Lines)
            {
                Print(text);
            }

            return screen;
        }

        // Runs one command; returns an error line for a bad command, else null.
        static string Execute(string line, Screen screen, ref TimeSpan idle, out bool quit)
        {
            quit = false;
            var words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            switch (words[0])
            {
                case "quit":
                    quit = true;
                    return null;
                case "wait":
                    idle = s_waitIdle;
                    return null;
                case "back":
                    MainThread.Run(Back);
                    return null;
                case "menu":
                    var menu = screen.Menu;
                    if (menu == null || PopupNavigation.Instance.PopupStack.Count > 0)
                    {
                        return "no side menu on this screen";
                    }

                    MainThread.Run(() => menu.IsPresented = !menu.IsPresented);
                    return null;
                case "network":
                    if (words.Length != 2 || !new[] { "wifi", "cellular", "none" }.Contains(words[1]))
                    {
                        return "usage: network wifi|cellular|none";
                    }

                    Environment.SetEnvironmentVariable("IM_DEVICE_NETWORK", words[1]);
                    return null;
                case "tap":
                    return Tap(words, screen);
                case "type":
                    var match = Regex.Match(line, @"^\s*type\s+(\d+)(?:\s(.*))?$");
                    if (!match.Success)
                    {
                        return "usage: type N text";
                    }

                    return Type(Find(screen, match.Groups[1].Value, out var error), match.Groups[2].Value, error);
                case "pick":
                    return Pick(words, screen);
                case "sign":
                    return Sign(words, screen);
                default:
                    return "unknown command: " + words[0] + " (tap N, type N text, pick N k, back, menu, sign N, network wifi|cellular|none, wait, quit)";
            }
        }

        static Target Find(Screen screen, string number, out string error)
        {
            error = null;
            if (!int.TryParse(number, NumberStyles.None, CultureInfo.InvariantCulture, out var n) || n < 1 || n > screen.Targets.Count)
            {
                error = "no [" + number + "] on this screen";
                return null;
            }

            return screen.Targets[n - 1];
        }

        static string Tap(string[] words, Screen screen)
        {
            if (words.Length != 2)
            {
                return "usage: tap N";
            }

            var target = Find(screen, words[1], out var error);
            if (target == null)
            {
                return error;
            }

            var element = target.Element;
            if (target.Kind != TargetKind.Row && !element.IsEnabled)
            {
                return "[" + words[1] + "] is disabled";
            }

            switch (target.Kind)
            {
                // A real touch on Android also raises the button's Pressed and Released, but here
                // only the click is sent, so handlers of those two events never run.
                case TargetKind.Button:
                    // SendClicked runs the button's Command when it can execute, then Clicked.
                    MainThread.Run(() => ((IButtonController)element).SendClicked());
                    return null;
                case TargetKind.Tap:
                    // SendTapped runs the gesture's Command with its CommandParameter, then Tapped.
                    MainThread.Run(() => Screen.Tap((View)element)?.SendTapped((View)element));
                    return null;
                case TargetKind.Row:
                    // Selects the row's item (SelectedItem) and raises ItemTapped.
                    MainThread.Run(() => target.List.NotifyRowTapped(target.Index, target.Cell));
                    return null;
                case TargetKind.Switch:
                    MainThread.Run(() => ((Switch)element).IsToggled = !((Switch)element).IsToggled);
                    return null;
                case TargetKind.Input:
                    return "[" + words[1] + "] is a text field: type " + words[1] + " text";
                case TargetKind.Signature:
                    return "[" + words[1] + "] is a signature pad: sign " + words[1];
                default:
                    return "[" + words[1] + "] is a picker: pick " + words[1] + " value";
            }
        }

        static string Type(Target target, string text, string error)
        {
            if (target == null)
            {
                return error;
            }

            if (target.Kind != TargetKind.Input)
            {
                return "not a text field";
            }

            if (!target.Element.IsEnabled)
            {
                return "the field is disabled";
            }

            // Android typing changes the text one key at a time, with a TextChanged for each key
            // and focus events around it; here the whole text is set at once, giving one change
            // and no Focused, Unfocused or Completed.
            MainThread.Run(() => ((InputView)target.Element).Text = text);
            return null;
        }

        static string Pick(string[] words, Screen screen)
        {
            if (words.Length != 3)
            {
                return "usage: pick N k (item number, yyyy-MM-dd or dd/MM/yyyy, HH:mm)";
            }

            var target = Find(screen, words[1], out var error);
            if (target == null)
            {
                return error;
            }

            if (!target.Element.IsEnabled)
            {
                return "[" + words[1] + "] is disabled";
            }

            switch (target.Kind)
            {
                case TargetKind.Picker:
                    var picker = (Picker)target.Element;
                    var count = 0;
                    MainThread.Run(() => count = Screen.PickerItems(picker).Count);
                    if (!int.TryParse(words[2], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var k) || k < -1 || k >= count)
                    {
                        return "no item " + words[2] + " (0.." + (count - 1) + ")";
                    }

                    // k = -1 clears the selection, which the Android picker dialog offers no way
                    // to do.
                    MainThread.Run(() => picker.SelectedIndex = k);
                    return null;
                case TargetKind.Date:
                    if (!DateTime.TryParseExact(words[2], new[] { "yyyy-MM-dd", "dd/MM/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                    {
                        return "not a date: " + words[2] + " (yyyy-MM-dd or dd/MM/yyyy)";
                    }

                    MainThread.Run(() => ((DatePicker)target.Element).Date = date);
                    return null;
                case TargetKind.Time:
                    if (!DateTime.TryParseExact(words[2], new[] { "HH:mm", "H:mm" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var time))
                    {
                        return "not a time: " + words[2] + " (HH:mm)";
                    }

                    MainThread.Run(() => ((TimePicker)target.Element).Time = time.TimeOfDay);
                    return null;
                default:
                    return "[" + words[1] + "] is not a picker";
            }
        }

        static string Sign(string[] words, Screen screen)
        {
            if (words.Length != 2)
            {
                return "usage: sign N";
            }

            var target = Find(screen, words[1], out var error);
            if (target == null)
            {
                return error;
            }

            if (target.Kind != TargetKind.Signature)
            {
                return "[" + words[1] + "] is not a signature pad";
            }

            var pad = (SignaturePadView)target.Element;
            var stroke = new[] { new Point(20, 80), new Point(50, 40), new Point(80, 90), new Point(110, 45), new Point(140, 85), new Point(170, 50) };
            // A real pad records the strokes a finger draws; here every sign adds the same
            // six-point zigzag, so signing twice stacks two identical strokes.
            MainThread.Run(() => pad.SignaturePadCanvas.AddStroke(stroke));
            return null;
        }

        // The hardware back key: closes the top popup, else goes to the main page (the app's
        // side-menu page handles it itself); when nothing takes it, the top modal page is closed.
        static void Back()
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                Watch(PopupNavigation.Instance.PopAsync());
                return;
            }

            var main = Application.Current?.MainPage;
            if (main == null)
            {
                return;
            }

            // On Android, Xamarin.Forms offers the back key to the top modal page first; here the
            // main page gets it, and a modal page is then closed without being asked.
            if (main.SendBackButtonPressed())
            {
                return;
            }

            if (main.Navigation.ModalStack.Count > 0)
            {
                Watch(main.Navigation.PopModalAsync());
            }
            else
            {
                // Here the app keeps running instead of closing, so later commands still act on
                // the same pages.
                Print("(back: nothing to go back to; Android would close the app)");
            }
        }

        static void Watch(System.Threading.Tasks.Task task)
        {
            task.ContinueWith(t => Print("[exception] " + Describe(t.Exception)),
                System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
