// Stand-in for the phone platform (what Xamarin.Forms' Android host provides): one main thread that runs posted work,
// timers, animation ticks and async continuations in order; Device.PlatformServices, the system resources provider and
// Application.Properties kept in a file. Not the real Android platform.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    /// <summary>The single main thread: a queue of work run in order, with itself as SynchronizationContext.</summary>
    public sealed class MainThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _thread;
        private int _pendingHttp;
        private int _awaitingPost;
        /// <summary>Work posted and not yet finished (taken from the queue or not).</summary>
        private int _unfinished;
        private int _launch;
        private long _lastActivity = Stopwatch.GetTimestamp();

        /// <summary>Runs on the main thread each time the queue runs dry (page sync and printing).</summary>
        public Action Idle;
        public Action<Exception> Error;

        public MainThread()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
            // In-flight HTTP requests count as pending work, so "idle" waits for the app's network calls.
            new HttpRequests { Main = this };
        }

        /// <summary>
        /// HttpClient's own events: a request starts on the calling thread (the app's, before anything is sent) and
        /// stops once its response is read.
        /// </summary>
        private sealed class HttpRequests : EventListener
        {
            public MainThread Main;

            protected override void OnEventSourceCreated(EventSource source)
            {
                if (source.Name == "System.Net.Http") EnableEvents(source, EventLevel.Informational);
            }

            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                if (Main == null) return;
                if (e.EventName == "RequestStart") Interlocked.Increment(ref Main._pendingHttp);
                if (e.EventName != "RequestStop") return;
                // The app's continuation of a finished request is the next await continuation posted to this thread.
                Interlocked.Increment(ref Main._awaitingPost);
                Interlocked.Decrement(ref Main._pendingHttp);
                Main.Touch();
            }
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        public void Run(Action action)
        {
            Touch();
            Interlocked.Increment(ref _unfinished);
            _queue.Add(action);
        }

        /// <summary>An await's continuation, which is what a finished request waits for (a timer's tick is not).</summary>
        private void Continue(Action action)
        {
            Run(action);
            if (Interlocked.Decrement(ref _awaitingPost) < 0) Interlocked.Increment(ref _awaitingPost);
        }

        public override void Post(SendOrPostCallback d, object state) => Continue(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent) { d(state); return; }
            Invoke(() => d(state));
        }

        public override SynchronizationContext CreateCopy() => this;

        public int Launch => _launch;

        /// <summary>
        /// A relaunch starts the app afresh, as a new process would: what the earlier app left posted (the
        /// continuations of its awaits, its timers) is dropped from then on. Runs on the main thread.
        /// </summary>
        public void Relaunch() => SetSynchronizationContext(new LaunchContext(this, ++_launch));

        /// <summary>The main thread's context as one launch of the app sees it.</summary>
        private sealed class LaunchContext : SynchronizationContext
        {
            private readonly MainThread _main;
            private readonly int _launch;

            public LaunchContext(MainThread main, int launch) { _main = main; _launch = launch; }

            public override void Post(SendOrPostCallback d, object state) =>
                _main.Continue(() => { if (_main._launch == _launch) d(state); });

            public override void Send(SendOrPostCallback d, object state) => _main.Send(d, state);

            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>Runs the function on the main thread and waits for its result.</summary>
        public T Invoke<T>(Func<T> func)
        {
            if (IsCurrent) return func();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Run(() => { try { done.SetResult(func()); } catch (Exception ex) { done.SetException(ex); } });
            return done.Task.GetAwaiter().GetResult();
        }

        public void Invoke(Action action) => Invoke(() => { action(); return 0; });

        /// <summary>
        /// Waits until no work is queued, no HTTP request is in flight or waiting for its continuation, and nothing
        /// ran for `settle` (a continuation that never comes is given up after two seconds).
        /// </summary>
        public bool WaitIdle(TimeSpan settle, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (DateTime.UtcNow < end)
            {
                var quiet = Stopwatch.GetElapsedTime(Interlocked.Read(ref _lastActivity));
                if (Volatile.Read(ref _unfinished) <= 0 && Volatile.Read(ref _pendingHttp) <= 0
                    && quiet >= settle && (Volatile.Read(ref _awaitingPost) <= 0 || quiet >= TimeSpan.FromSeconds(2)))
                {
                    Interlocked.Exchange(ref _awaitingPost, 0);
                    return true;
                }
                Thread.Sleep(20);
            }
            return false;
        }

        private void Touch() => Interlocked.Exchange(ref _lastActivity, Stopwatch.GetTimestamp());

        private void Loop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                var action = _queue.Take();
                Execute(action);
                if (_queue.Count == 0 && Idle != null)
                    Execute(Idle);
                Touch();
                Interlocked.Decrement(ref _unfinished);
            }
        }

        private void Execute(Action action)
        {
            try { action(); }
            catch (Exception ex) { Error?.Invoke(ex); }
        }
    }

    /// <summary>Device.PlatformServices on the stand-in main thread.</summary>
    internal sealed class PlatformServices : IPlatformServices
    {
        private readonly MainThread _main;

        public PlatformServices(MainThread main) { _main = main; }

        public bool IsInvokeRequired => !_main.IsCurrent;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _main.Run(action);

        public Ticker CreateTicker() => new HostTicker(_main);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 14;
                case NamedSize.Large: return 18;
                case NamedSize.Body: return 14;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 20;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            Task.FromResult<Stream>(new MemoryStream());

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStore();

        public void OpenUriAction(Uri uri) => Console.WriteLine("(open " + uri + ")");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            int launch = _main.Launch;
            timer = new Timer(_ => _main.Run(() =>
            {
                if (_main.Launch == launch && callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else timer.Dispose();
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => Phone.Current?.Quit();

        /// <summary>A rough size: text at about half its font size per character, other leaves a fixed box.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = null;
            double font = 14, minHeight = 0, padding = 0;
            switch (view)
            {
                case Label l: text = l.Text ?? l.FormattedText?.ToString(); font = l.FontSize; break;
                case Button b: text = b.Text; font = b.FontSize; minHeight = 40; padding = 16; break;
                case Entry e: text = string.IsNullOrEmpty(e.Text) ? e.Placeholder : e.Text; font = e.FontSize; minHeight = 40; break;
                case Editor ed: text = ed.Text; font = ed.FontSize; minHeight = 80; break;
                case Image _: return new SizeRequest(new Size(24, 24));
                case ActivityIndicator _: return new SizeRequest(new Size(40, 40));
                case ProgressBar _: return new SizeRequest(new Size(double.IsInfinity(widthConstraint) ? 100 : widthConstraint, 4));
                case Xamarin.Forms.Switch _: return new SizeRequest(new Size(50, 30));
                default: return new SizeRequest(new Size(40, 40));
            }
            font = font > 0 ? font : 14;
            double width = (text ?? "").Length * font * 0.55 + padding;
            int lines = 1;
            if (!double.IsInfinity(widthConstraint) && widthConstraint > 0 && width > widthConstraint)
            {
                lines = (int)Math.Ceiling(width / widthConstraint);
                width = widthConstraint;
            }
            return new SizeRequest(new Size(width, Math.Max(minHeight, lines * font * 1.3)), new Size(Math.Min(width, font), font));
        }
    }

    /// <summary>The app's private files (Forms keeps its image cache there): a folder in the system temp dir.</summary>
    internal sealed class AppStore : IIsolatedStorageFile
    {
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "valtevel-host-store");

        private static string Full(string path) => Path.Combine(Root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    /// <summary>Animation ticks: about 60 a second, sent on the main thread while anything is animating.</summary>
    internal sealed class HostTicker : Ticker
    {
        private readonly MainThread _main;
        private Timer _timer;
        private readonly Stopwatch _clock = Stopwatch.StartNew();

        public HostTicker(MainThread main) { _main = main; }

        protected override void EnableTimer()
        {
            _timer ??= new Timer(_ => _main.Run(() => { if (_timer != null) SendSignals((int)_clock.ElapsedMilliseconds); }),
                null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    internal sealed class ScreenInfo : DeviceInfo
    {
        private Size _size;

        public override Size PixelScreenSize => new Size(_size.Width * ScalingFactor, _size.Height * ScalingFactor);
        public override Size ScaledScreenSize => _size;
        public override double ScalingFactor => 2;

        public void SetSize(Size size)
        {
            if (_size == size) return;
            _size = size;
            CurrentOrientation = size.Width > size.Height ? DeviceOrientation.Landscape : DeviceOrientation.Portrait;
            OnPropertyChanged(nameof(ScaledScreenSize));
        }
    }

    /// <summary>The platform's styles dictionary (Device.Styles keys).</summary>
    public sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var dictionary = new ResourceDictionary();
            void Add(string key, double size) =>
                dictionary[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
            Add(Device.Styles.TitleStyleKey, 24);
            Add(Device.Styles.SubtitleStyleKey, 16);
            Add(Device.Styles.BodyStyleKey, 14);
            Add(Device.Styles.CaptionStyleKey, 12);
            Add(Device.Styles.ListItemTextStyleKey, 16);
            Add(Device.Styles.ListItemDetailTextStyleKey, 14);
            return dictionary;
        }
    }

    /// <summary>Application.Properties saved as JSON in a file.</summary>
    public sealed class PropertiesFile : IDeserializer
    {
        public static string Path;

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> result = new Dictionary<string, object>();
            if (File.Exists(Path))
            {
                var values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(Path));
                foreach (var pair in values)
                    result[pair.Key] = pair.Value.ValueKind switch
                    {
                        JsonValueKind.String => pair.Value.GetString(),
                        JsonValueKind.Number => pair.Value.GetDouble(),
                        JsonValueKind.True => true,
                        JsonValueKind.False => false,
                        _ => null,
                    };
            }
            return Task.FromResult(result);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path)));
            File.WriteAllText(Path, JsonSerializer.Serialize(properties.ToDictionary(p => p.Key, p => p.Value)));
            return Task.CompletedTask;
        }
    }
}
