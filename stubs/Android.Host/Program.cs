// Stands in for Android itself as the program that starts the app: the launcher tap (string resources, the app's
// stored backend choice, MainActivity with the launcher intent and its life cycle), the main thread that runs the
// app's message queue for as long as the phone is on, and the finger and keys: commands read from a script and from
// standard input (tap, type, set, back, home, open a deep link, push a message ...), and the events of the hearing
// aids and of the video call's remote peer (aid, peer). See README.md.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Environment = System.Environment;
using Android.App;
using Android.OS;
using GalneNix.Droid.Services;
using GalneNix.Services;

namespace AndroidHost
{
    /// <summary>
    /// Runs the app as a phone would: after parsing the arguments it prepares the app's files
    /// folder, starts a thread that queues script and typed commands and a watchdog thread, binds
    /// the main looper to this thread, stores the chosen backend and taps the launcher icon. The
    /// loop then pumps main-thread messages for up to 50 ms at a time, acts on the platform calls
    /// the activities queued, redraws the screen, and runs one queued command only once any wait
    /// has passed and 300 ms have gone by since the last command. The run ends on quit or, without
    /// --keep-running, at the end of input.
    /// </summary>
    internal static class Program
    {
        private const string Usage = "usage: Android.Host [--backend <url>] [--ble <devices.json>] [--app-data <dir>] [--script <file>] [--quiet] [--keep-running]";

        private static readonly ConcurrentQueue<string> Input = new ConcurrentQueue<string>();
        private static readonly ConcurrentQueue<PlatformCall> Calls = new ConcurrentQueue<PlatformCall>();
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static Phone _phone;
        private static Screen _screen;
        private static ScreenText _shown = new ScreenText();
        private static string _candidate;
        private static long _candidateSince;
        private static long _changedSince = -1;
        private static long _nextRender;
        private static long _readyAt;
        private static long _beat;
        private static string _waitFor;
        private static long _waitDeadline;
        private static bool _endOfInput;
        private static bool _keepRunning;
        private static bool _echoCommands;

        public static int Main(string[] args)
        {
            string backend = "http://127.0.0.1:5080", script = null, appData = null, ble = null;
            bool quiet = false, missing = false;
            for (var i = 0; i < args.Length; i++)
            {
                string Next()
                {
                    missing = i + 1 >= args.Length;
                    return missing ? string.Empty : args[++i];
                }
                switch (args[i])
                {
                    case "--backend": backend = Next(); break;
                    case "--ble": ble = Next(); break;
                    case "--script": script = Next(); break;
                    case "--app-data": appData = Next(); break;
                    case "--quiet": quiet = true; break;
                    case "--keep-running": _keepRunning = true; break;
                    default: Console.Error.WriteLine(Usage); return 2;
                }
                if (missing)
                {
                    Console.Error.WriteLine(Usage);
                    return 2;
                }
            }
            _echoCommands = script != null || Console.IsInputRedirected;
            if (ble != null)
            {
                Environment.SetEnvironmentVariable("GALNENIX_BLE_DEVICES", Path.GetFullPath(ble));
            }

            // The app's private files folder (Android's /data/data/<package>/files, which the app reaches as
            // SpecialFolder.Personal): the given folder, else a fresh one for this run, as after an install. .NET on
            // Linux answers Personal with $HOME/Documents when that folder exists.
            var fresh = appData == null;
            // Without --app-data each run gets an empty folder named after the process and deletes
            // it when the run ends, so, unlike a phone, where the app's files stay between
            // launches, nothing the app stored carries over to the next run.
            appData = appData != null ? Path.GetFullPath(appData) : Path.Combine(Path.GetTempPath(), "galnenix-android-" + Environment.ProcessId);
            Directory.CreateDirectory(Path.Combine(appData, "Documents"));
            Environment.SetEnvironmentVariable("HOME", appData);
            new Thread(() => ReadInput(script)) { IsBackground = true, Name = "input" }.Start();
            new Thread(Watchdog) { IsBackground = true, Name = "watchdog" }.Start();

            // The main thread: this one. What the app asks of the system is acted on here, between messages.
            Looper.MainLooper.BindToCurrentThread();
            ActivityHost.Echo = !quiet;
            ActivityHost.Called += call => Calls.Enqueue(call);
            _phone = new Phone(Say, quiet);
            _screen = new Screen(_phone);
            Looper.MainLooper.UnhandledException += exception => _phone.Report("a main-thread message", exception);
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                _phone.Report("a worker thread (the app ends here, as on a phone)", e.ExceptionObject as Exception);
                if (fresh)
                {
                    Directory.Delete(appData, true);
                }
            };
            Console.CancelKeyPress += (s, e) =>
            {
                // Ctrl+C ends the run as `quit` does (the fresh app folder is removed).
                e.Cancel = true;
                Stop();
            };
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (s, e) =>
            {
                _phone.Report("a task nobody awaited", e.Exception);
                e.SetObserved();
            };

            // What the phone holds before the tap: the app's texts, and the backend the user chose earlier (stored as
            // the app's own configuration service stores it, in the default SharedPreferences).
            var label = _phone.Launcher?.GetCustomAttributes(typeof(ActivityAttribute), false).OfType<ActivityAttribute>().FirstOrDefault()?.Label ?? "GalneNix";
            ActivityHost.StringResources[GalneNix.Droid.Resource.String.app_name] = label;
            ActivityHost.StringResources[GalneNix.Droid.Resource.String.ApplicationName] = label;
            new ConfigurationService(new LocalValueStoreService()) { AppConfig = AppConfig.UserDefined, UserDefinedBackendUrl = backend };
            Say("[host] app data " + appData + "; backend " + backend + "; launching " + (_phone.Launcher?.Name ?? "(no launcher activity in the app)"));
            if (_phone.Launcher == null)
            {
                return 1;
            }
            _phone.TapLauncherIcon();

            while (!_phone.Quit)
            {
                Interlocked.Exchange(ref _beat, Clock.ElapsedMilliseconds);
                ActivityHost.PumpUntil(() => !Calls.IsEmpty || (Ready() && !Input.IsEmpty), TimeSpan.FromMilliseconds(50));
                while (Calls.TryDequeue(out var call))
                {
                    _phone.Act(call);
                }
                Refresh(false);
                if (!Ready())
                {
                    continue;
                }
                if (Input.TryDequeue(out var line))
                {
                    Refresh(false, true);
                    _phone.Guard("command `" + line + "`", () => Execute(line));
                    // Unlike a finger on a phone, which can act at any moment, the next command is
                    // held back for at least 300 ms after this one, and for longer while a wait or
                    // waitfor is still open.
                    _readyAt = Math.Max(_readyAt, Clock.ElapsedMilliseconds + 300);
                }
                else if (_endOfInput && !_keepRunning)
                {
                    break;
                }
            }
            Refresh(false, true);
            Say("[host] bye");
            if (fresh)
            {
                try
                {
                    Directory.Delete(appData, true);
                }
                catch (IOException)
                {
                }
            }
            return 0;
        }

        private static bool Ready()
        {
            var now = Clock.ElapsedMilliseconds;
            if (_waitFor != null)
            {
                if (_shown.Text.IndexOf(_waitFor, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    _waitFor = null;
                }
                else if (now > _waitDeadline)
                {
                    Say("[host] waitfor: \"" + _waitFor + "\" did not appear");
                    _waitFor = null;
                }
            }
            return _waitFor == null && now >= _readyAt;
        }

        // Draws the screen again (about ten times a second) and prints it once it has settled for a moment.
        private static void Refresh(bool force, bool flush = false)
        {
            var now = Clock.ElapsedMilliseconds;
            if (!force && !flush && now < _nextRender)
            {
                return;
            }
            _nextRender = now + 100;
            ScreenText screen = null;
            _phone.Guard("drawing the screen", () => screen = _screen.Render());
            if (screen == null)
            {
                return;
            }
            if (screen.Text == _shown.Text && !force)
            {
                _candidate = null;
                _changedSince = -1;
                return;
            }
            if (screen.Text != _candidate)
            {
                _candidate = screen.Text;
                _candidateSince = now;
                _changedSince = _changedSince < 0 ? now : _changedSince;
            }
            if (force || flush || now - _candidateSince >= 250 || now - _changedSince >= 2000)
            {
                Print(screen);
            }
        }

        private static void Print(ScreenText screen)
        {
            _shown = screen;
            _candidate = null;
            _changedSince = -1;
            Say(string.Empty);
            Say(screen.Text + (_phone.Notifications.Count > 0 ? Environment.NewLine + "(notifications: " + string.Join(", ", _phone.Notifications.Keys) + ")" : string.Empty));
            Say(string.Empty);
        }

        private static void Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("//"))
            {
                return;
            }
            if (_echoCommands)
            {
                Say("> " + line);
            }
            var space = line.IndexOf(' ');
            var verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            switch (verb)
            {
                case "tap":
                    if (rest.StartsWith("notification", StringComparison.OrdinalIgnoreCase))
                    {
                        _phone.TapNotification(int.TryParse(rest.Substring(12).Trim(), out var id) ? id : _phone.Notifications.Keys.FirstOrDefault());
                        return;
                    }
                    var target = Find(rest, null);
                    if (target?.Tap == null)
                    {
                        Say(target == null ? "[host] nothing on screen matches \"" + rest + "\"" : "[host] " + target.Name + " does not react to a tap (use `set` or `type`)");
                    }
                    else if (!target.Enabled)
                    {
                        Say("[host] " + target.Name + " is disabled");
                    }
                    else
                    {
                        target.Tap();
                    }
                    return;
                case "type":
                case "set":
                    var enter = rest.EndsWith(" --enter");
                    rest = enter ? rest.Substring(0, rest.Length - 8).Trim() : rest;
                    var (name, value) = Split(rest);
                    var field = Find(name, i => i.Set != null);
                    if (field == null)
                    {
                        Say("[host] no field on screen matches \"" + name + "\"");
                        return;
                    }
                    field.Set(value);
                    if (enter)
                    {
                        field.Enter?.Invoke();
                    }
                    return;
                case "back": _phone.Back(); return;
                case "home": _phone.Home(); return;
                case "launcher": _phone.TapLauncherIcon(); return;
                case "open": _phone.Open(rest); return;
                case "push":
                    var transport = rest.StartsWith("--pushy") ? "pushy" : "gcm";
                    _phone.Push(rest.StartsWith("--") ? rest.Substring(rest.IndexOf(' ') + 1) : rest, transport);
                    return;
                case "aid": Aid(rest); return;
                case "peer": Peer(rest); return;
                case "swipe": Swipe(rest.StartsWith("r", StringComparison.OrdinalIgnoreCase) ? -1 : 1); return;
                case "wait": _readyAt = Clock.ElapsedMilliseconds + (long.TryParse(rest, out var ms) ? ms : 1000); return;
                case "waitfor":
                    var parts = Split(rest);
                    var timeout = long.TryParse(parts.Value, out var t) ? t : 0;
                    _waitFor = timeout > 0 ? parts.Name : rest.Trim('"');
                    _waitDeadline = Clock.ElapsedMilliseconds + (timeout > 0 ? timeout : 30000);
                    return;
                case "screen": Refresh(true); return;
                case "notifications":
                    foreach (var n in _phone.Notifications)
                    {
                        Say("[notification " + n.Key + "] " + n.Value.Title + ": " + (n.Value.BigText ?? n.Value.Text));
                    }
                    return;
                case "quit":
                case "exit": Stop(); return;
                default:
                    Say("[host] commands: tap <text|#n|notification n>, type <entry|#n> <text> [--enter], set <#n|name> <value>, back, home, launcher, open <uri>, push [--pushy] <json>, aid <name> notify <characteristic> <hex>, aid <name> lose, peer leave|drop, swipe left|right, wait <ms>, waitfor <text> [ms], screen, notifications, quit");
                    return;
            }
        }

        private static void Stop()
        {
            _keepRunning = false;
            _waitFor = null;
            _readyAt = 0;
            Input.Clear();
            _endOfInput = true;
        }

        // "#3 rest", "\"two words\" rest" or "word rest".
        private static (string Name, string Value) Split(string text)
        {
            text = text.Trim();
            if (text.StartsWith("\""))
            {
                var close = text.IndexOf('"', 1);
                if (close > 0)
                {
                    return (text.Substring(1, close - 1), text.Substring(close + 1).Trim());
                }
            }
            var space = text.IndexOf(' ');
            return space < 0 ? (text, string.Empty) : (text.Substring(0, space), text.Substring(space + 1).Trim());
        }

        // By number (#n, as last printed), else by visible text: exact, then beginning, then anywhere (case ignored).
        private static Item Find(string what, Func<Item, bool> filter)
        {
            what = what.Trim().Trim('"');
            var items = _screen.Render().Items.Where(i => filter == null || filter(i)).ToList();
            if (what.StartsWith("#") && int.TryParse(what.Substring(1), out var number))
            {
                var shown = _shown.Items.FirstOrDefault(i => i.No == number);
                return shown != null && (filter == null || filter(shown)) ? shown : null;
            }
            return items.FirstOrDefault(i => string.Equals(i.Name, what, StringComparison.OrdinalIgnoreCase))
                ?? items.FirstOrDefault(i => i.Name.StartsWith(what, StringComparison.OrdinalIgnoreCase))
                ?? items.FirstOrDefault(i => i.Name.IndexOf(what, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        // The hearing aid's own doing, through the Plugin.BLE stand-in's device side, off the main thread as the radio's:
        // "<name> notify <characteristic> <hex>" (a value it notifies by itself) or "<name> lose" (it goes away).
        private static void Aid(string text)
        {
            var (name, command) = Split(text);
            var (verb, args) = Split(command);
            var (characteristic, hex) = Split(args);
            var aid = Plugin.BLE.CrossBluetoothLE.Current.Adapter.GetSystemConnectedOrPairedDevices().FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));
            if (aid == null || (verb != "lose" && (verb != "notify" || !Guid.TryParse(characteristic, out _))))
            {
                Say(aid == null ? "[host] no connected or paired aid is called \"" + name + "\"" : "[host] usage: aid <name> notify <characteristic> <hex> | aid <name> lose");
                return;
            }
            System.Threading.Tasks.Task.Run(async () =>
            {
                var done = verb == "lose"
                    ? Plugin.BLE.DeviceSide.LoseConnection(aid.Id)
                    : await Plugin.BLE.DeviceSide.Send(aid.Id, Guid.Parse(characteristic), Convert.FromHexString(new string(hex.Where(Uri.IsHexDigit).ToArray())));
                Say("[host] aid " + aid.Name + " " + verb + (done ? string.Empty : ": nothing happened (not connected, or no such characteristic)"));
            }).ContinueWith(t => _phone.Report("aid " + verb, t.Exception), System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }

        // The video call's remote peer (the IceLink stand-in's): "leave" (the audiologist hangs up) or "drop" (the
        // connection breaks), off the main thread as the network's.
        private static void Peer(string text)
        {
            var peer = IceLinkStandIn.LocalServer.RemotePeers.LastOrDefault(p => p.IsJoined);
            if (peer == null || (text != "leave" && text != "drop"))
            {
                Say(peer == null ? "[host] no remote peer is in a call" : "[host] usage: peer leave | peer drop");
                return;
            }
            System.Threading.Tasks.Task.Run(() =>
            {
                if (text == "leave")
                {
                    peer.Leave();
                }
                else
                {
                    peer.DropLinks();
                }
                Say("[host] peer " + peer.Name + " " + text);
            }).ContinueWith(t => _phone.Report("peer " + text, t.Exception), System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }

        // A swipe turns the first carousel or tabbed page on the way down one page further.
        private static void Swipe(int step)
        {
            var main = (_phone.Top as Xamarin.Forms.Platform.Android.FormsApplicationActivity)?.FormsApplication?.MainPage;
            var page = main?.Navigation.ModalStack.LastOrDefault() ?? main;
            while (page is Xamarin.Forms.NavigationPage || page is Xamarin.Forms.FlyoutPage)
            {
                page = (page as Xamarin.Forms.NavigationPage)?.CurrentPage ?? ((Xamarin.Forms.FlyoutPage)page).Detail;
            }
            if (page is Xamarin.Forms.TabbedPage tabbed)
            {
                Turn(tabbed, step);
                return;
            }
            if (page is Xamarin.Forms.CarouselPage carousel)
            {
                Turn(carousel, step);
                return;
            }
            Say("[host] nothing to swipe here");
        }

        private static void Turn<T>(Xamarin.Forms.MultiPage<T> pages, int step) where T : Xamarin.Forms.Page
        {
            var index = pages.Children.IndexOf(pages.CurrentPage) + step;
            if (index >= 0 && index < pages.Children.Count)
            {
                pages.CurrentPage = pages.Children[index];
            }
        }

        private static void ReadInput(string script)
        {
            try
            {
                if (script != null)
                {
                    foreach (var line in File.ReadAllLines(script))
                    {
                        Input.Enqueue(line);
                    }
                }
                string typed;
                while ((typed = Console.In.ReadLine()) != null)
                {
                    Input.Enqueue(typed);
                }
            }
            catch (Exception exception)
            {
                Say("[host] input: " + exception.Message);
            }
            _endOfInput = true;
        }

        // Tells when the main thread has not come back to the host for a while: a message that blocks it (a stall).
        private static void Watchdog()
        {
            var reported = false;
            while (true)
            {
                Thread.Sleep(1000);
                var silent = Clock.ElapsedMilliseconds - Interlocked.Read(ref _beat);
                // Android shows an Application Not Responding dialog when the main thread leaves
                // input unanswered for about five seconds; here the watchdog only prints a line
                // once no beat has come for more than five seconds, and another when beats resume,
                // while the app keeps running.
                if (silent > 5000 && !reported)
                {
                    Say("[host] STALL: the main thread has been busy in one message for " + silent / 1000 + " s");
                    reported = true;
                }
                else if (silent < 1000 && reported)
                {
                    Say("[host] the main thread is back");
                    reported = false;
                }
            }
        }

        private static void Say(string text) => Console.Out.WriteLine(text);
    }
}
