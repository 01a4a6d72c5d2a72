// Stand-in for the phone: starts the app as Android's MainActivity does (Forms init, DependencyService registrations,
// LoadApplication(new App())) on the stand-in platform, takes typed lines in place of touches and prints the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    /// <summary>Settings of one start: from the environment and the command line.</summary>
    public sealed class PhoneOptions
    {
        /// <summary>Folder of the stored Application.Properties and the device id (VALTEVEL_DATA / --data).</summary>
        public string DataDir = Environment.GetEnvironmentVariable("VALTEVEL_DATA") ?? Path.Combine(Environment.CurrentDirectory, "valtevel-data");
        /// <summary>Folder mail is written to (VALTEVEL_OUTBOX / --outbox); null: mail not configured.</summary>
        public string Outbox = Environment.GetEnvironmentVariable("VALTEVEL_OUTBOX");
        /// <summary>The server stand-in (VALTEVEL_SERVER / --server).</summary>
        public string Server = Environment.GetEnvironmentVariable("VALTEVEL_SERVER") ?? "http://127.0.0.1:8787/mobile";
        /// <summary>What LocationUtil.IsGpsEnabled answers (VALTEVEL_GPS=1 / --gps).</summary>
        public bool Gps = Environment.GetEnvironmentVariable("VALTEVEL_GPS") == "1";
        /// <summary>Where screens are printed; null prints nothing.</summary>
        public TextWriter Output;
        /// <summary>The app to load; null loads the product's App.</summary>
        public Func<Application> App;
        /// <summary>How long nothing may run before the app counts as idle, and the longest wait for that.</summary>
        public TimeSpan Settle = TimeSpan.FromMilliseconds(350);
        public TimeSpan Timeout = TimeSpan.FromSeconds(20);

        public static PhoneOptions FromArgs(string[] args)
        {
            var options = new PhoneOptions();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data": options.DataDir = args[++i]; break;
                    case "--outbox": options.Outbox = args[++i]; break;
                    case "--server": options.Server = args[++i]; break;
                    case "--gps": options.Gps = true; break;
                }
            }
            return options;
        }
    }

    /// <summary>The phone with the app running; used by Program and by tests in the same process.</summary>
    public sealed partial class Phone
    {
        private static MainThread _main;
        private static ScreenInfo _deviceInfo;
        private readonly List<Page> _shown = new List<Page>();
        private Page _laidRoot;
        private Size _laidSize;
        private string _printed;

        public static Phone Current { get; private set; }
        internal static readonly HostUserDialogs Dialogs = new HostUserDialogs();
        public PhoneOptions Options { get; }
        public Application App { get; private set; }
        public bool DeviceLandscape { get; private set; }
        public bool StatusBarHidden { get; internal set; }
        public bool Quitted { get; private set; }
        /// <summary>Exceptions the app threw on the main thread (printed as they happen).</summary>
        public List<Exception> Errors { get; } = new List<Exception>();
        /// <summary>The last line a command answered with (e.g. "nothing shows 'X'").</summary>
        public string Reply { get; private set; }

        private Phone(PhoneOptions options) { Options = options; }

        /// <summary>Starts the app: the platform once per process, a new App on every call (a relaunch).</summary>
        public static Phone Start(PhoneOptions options = null)
        {
            options ??= new PhoneOptions();
            InitPlatform();
            var phone = new Phone(options);
            Current = phone;
            Directory.CreateDirectory(options.DataDir);
            PropertiesFile.Path = Path.Combine(options.DataDir, "properties.json");
            _main.Invoke(() =>
            {
                _main.Relaunch();
                Dialogs.Clear();
                foreach (var popup in PopupNavigation.Instance.PopupStack.ToList())
                    PopupNavigation.Instance.RemovePageAsync(popup);
                Valtevel.Config.RestRpcUrl = options.Server;
                phone.App = options.App != null ? options.App() : new Valtevel.App();
                Application.Current = phone.App;
                phone.App.SendStart();
            });
            phone.WaitIdle();
            phone.Print();
            return phone;
        }

        private static void InitPlatform()
        {
            if (_main != null) return;
            _main = new MainThread();
            _main.Error = ex => Current?.OnError(ex);
            _main.Idle = () => Current?.OnIdle();
            _main.Invoke(() =>
            {
                _deviceInfo = new ScreenInfo();
                Device.PlatformServices = new PlatformServices(_main);
                Device.Info = _deviceInfo;
                Device.SetIdiom(TargetIdiom.Phone);
                Device.SetFlags(new List<string>());
                DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
                DependencyService.Register<IDeserializer, PropertiesFile>();
                UserDialogs.Instance = Dialogs;
                RegisterServices();
            });
        }

        /// <summary>Runs one typed line on the main thread, waits until the app is idle and prints the screen.</summary>
        public bool Do(string line)
        {
            Reply = _main.Invoke(() => Command(line.Trim()));
            if (Reply != null) Options.Output?.WriteLine("> " + Reply);
            // While a view is held the app may repeat work (seeking) until the release, so the wait is short.
            bool idle = _main.WaitIdle(Options.Settle, _held != null ? TimeSpan.FromSeconds(1) : Options.Timeout);
            Print();
            return idle;
        }

        public string Screen => _main.Invoke(() => Host.Screen.Render(this));

        /// <summary>Waits until the screen shows the text (for work that finishes after the app went idle).</summary>
        public bool WaitFor(string text, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (DateTime.UtcNow < end)
            {
                if (Screen.Contains(text, StringComparison.OrdinalIgnoreCase)) return true;
                Thread.Sleep(50);
            }
            return false;
        }

        /// <summary>Runs code on the main thread (for tests reaching into the app).</summary>
        public T Invoke<T>(Func<T> func) => _main.Invoke(func);

        public bool WaitIdle() => _main.WaitIdle(Options.Settle, Options.Timeout);

        /// <summary>Closes the app as Android does: sleep (which saves Application.Properties), then stop.</summary>
        public void Quit()
        {
            if (Quitted) return;
            Quitted = true;
            _main.Invoke(() => App?.SendSleep());
            Options.Output?.WriteLine("(app closed)");
        }

        public Size ScreenSize => ScreenLandscape() ? new Size(640, 360) : new Size(360, 640);

        public string Status()
        {
            string requested = OrientationPage()?.RequestOrientation.ToString();
            return (ScreenLandscape() ? "landscape" : "portrait") + (requested == null ? "" : " (requested " + requested + ")")
                + ", status bar " + (StatusBarHidden ? "hidden" : "shown");
        }

        private bool ScreenLandscape() => RequestedLandscape() ?? DeviceLandscape;

        private void OnError(Exception ex)
        {
            Errors.Add(ex);
            Console.Error.WriteLine("! " + ex);
        }

        /// <summary>What the platform does when the main thread has nothing queued: attach/detach pages, lay out, print.</summary>
        private void OnIdle()
        {
            if (Quitted || App == null) return;
            SyncPages();
            PlayersLoaded();
            if (Options.Output != null) Print();
        }

        private void Print()
        {
            if (Options.Output == null) return;
            string screen = Screen;
            if (screen == _printed) return;
            _printed = screen;
            Options.Output.WriteLine(screen);
        }

        /// <summary>Pages coming on screen get laid out and Appearing, pages leaving it Disappearing (the renderers' attach/detach).</summary>
        private void SyncPages()
        {
            var root = Host.Screen.Root();
            var size = ScreenSize;
            _deviceInfo.SetSize(size);
            var bounds = new Rectangle(0, 0, size.Width, size.Height);
            var popups = Host.Screen.Popups().ToList();
            // Renderers: every element on screen is attached to the platform; new ones get their parents laid out.
            var attached = new List<VisualElement>();
            Attach(root, attached);
            foreach (var popup in popups) Attach(popup, attached);
            if (root != null && (root != _laidRoot || size != _laidSize))
            {
                root.Layout(bounds);
                foreach (var popup in popups) popup.Layout(bounds);
                _laidRoot = root;
                _laidSize = size;
            }
            foreach (var parent in attached.Select(e => e.Parent).OfType<VisualElement>().Distinct().ToList())
            {
                if (parent is Layout layout) layout.ForceLayout();
                else if (parent is Page page) page.ForceLayout();
            }
            var shown = Host.Screen.ShownPages(root).Concat(popups.SelectMany(Host.Screen.ShownPages)).ToList();
            foreach (var page in _shown.Where(p => !shown.Contains(p)).Reverse().ToList())
                page.SendDisappearing();
            foreach (var page in shown.Where(p => !_shown.Contains(p)).ToList())
            {
                if (page.Parent is Page parent) parent.ForceLayout();
                else if (page != root) page.Layout(bounds);
                page.SendAppearing();
            }
            _shown.Clear();
            _shown.AddRange(shown);
        }

        private static void Attach(Element element, List<VisualElement> attached)
        {
            if (element is VisualElement visual && !visual.IsPlatformEnabled)
            {
                visual.IsPlatformEnabled = true;
                attached.Add(visual);
            }
            if (element is ListView list)
                foreach (var cell in Host.Screen.Cells(list).OfType<ViewCell>())
                    Attach(cell.View, attached);
            if (element != null)
                foreach (var child in ((IElementController)element).LogicalChildren)
                    Attach(child, attached);
        }

        /// <summary>The device is turned: portrait and landscape swap.</summary>
        private void Rotate()
        {
            DeviceLandscape = !DeviceLandscape;
            Rotated();
        }
    }
}
