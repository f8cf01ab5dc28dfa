// Stand-in for the Android platform assembly's start of Xamarin.Forms (Xamarin.Forms.Platform.Android.dll):
// Xamarin.Forms.Forms.Init, which the real platform uses to hand Forms its services, and the [assembly: ExportRenderer]
// / [assembly: ExportCell] attributes. Init sets Device.PlatformServices to a stand-in (RuntimePlatform "Android", the
// main thread's Looper as the UI queue, real-time timers), Device.Info, the ISystemResourcesProvider and an in-memory
// IDeserializer (Application.Properties) in DependencyService, and registers every ExportRenderer/ExportCell of the
// loaded assemblies with Forms' Registrar.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using AContext = global::Android.Content.Context;
using ActivityHost = global::Android.App.ActivityHost;
using Bundle = global::Android.OS.Bundle;
using CallKind = global::Android.App.CallKind;
using Looper = global::Android.OS.Looper;
using PlatformCall = global::Android.App.PlatformCall;

namespace Xamarin.Forms
{
    public static class Forms
    {
        private static readonly AndroidPlatformServices Services = new AndroidPlatformServices();

        public static AContext Context { get; private set; }

        // Run on the main thread (it becomes Looper.MainLooper's thread), as MainActivity.OnCreate does.
        public static void Init(AContext activity, Bundle bundle)
        {
            Context = activity;
            Looper.MainLooper.BindToCurrentThread();
            Device.PlatformServices = Services;
            Device.Info = new AndroidDeviceInfo((activity ?? global::Android.App.Application.Context).Resources.DisplayMetrics.Density);
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IDeserializer, PropertiesDeserializer>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute), typeof(ExportCellAttribute) });
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        // handler: the Forms element type; target: the renderer type.
        public ExportRendererAttribute(Type handler, Type target)
            : base(handler, target)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportCellAttribute : HandlerAttribute
    {
        public ExportCellAttribute(Type handler, Type target)
            : base(handler, target)
        {
        }
    }

    internal sealed class AndroidPlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();

        public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        // Always queued, even from the main thread (Android posts to its Handler too).
        public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action, 0);

        public Ticker CreateTicker() => new LooperTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => Hex(SHA256.HashData(Encoding.UTF8.GetBytes(input ?? string.Empty)));

        public string GetMD5Hash(string input) => Hex(MD5.HashData(Encoding.UTF8.GetBytes(input ?? string.Empty)));

        // Android's sizes in sp, as the real platform answers them.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text ?? string.Empty;
            var width = Math.Max(40, text.Length * 8.0);
            if (!double.IsInfinity(widthConstraint) && widthConstraint > 0)
            {
                width = Math.Min(width, widthConstraint);
            }
            var height = view is Label ? 20 : 40;
            return new SizeRequest(new Size(width, height));
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync().ConfigureAwait(false) : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStore();

        public void OpenUriAction(Uri uri) => ActivityHost.Record(new PlatformCall(CallKind.OpenUri, null) { Text = uri?.ToString() });

        public void QuitApplication() => ActivityHost.Record(new PlatformCall(CallKind.QuitApplication, null));

        // The callback runs on the main thread each time the interval passes (in real time, when the queue is run),
        // until it returns false.
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var delay = (long)Math.Max(0, interval.TotalMilliseconds);
            void Tick()
            {
                if (callback())
                {
                    Looper.MainLooper.Post(Tick, delay);
                }
            }
            Looper.MainLooper.Post(Tick, delay);
        }

        private static string Hex(byte[] bytes) => string.Concat(bytes.Select(b => b.ToString("x2")));
    }

    // Forms' animation clock: about 60 signals a second on the main thread while an animation runs.
    internal sealed class LooperTicker : Ticker
    {
        private Timer _timer;
        private int _signalQueued;

        protected override void EnableTimer()
        {
            _timer = _timer ?? new Timer(_ =>
            {
                if (Interlocked.Exchange(ref _signalQueued, 1) == 0)
                {
                    Looper.MainLooper.Post(() =>
                    {
                        Interlocked.Exchange(ref _signalQueued, 0);
                        SendSignals(-1);
                    }, 0);
                }
            }, null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    // A phone: 720x1280 pixels at density 2 unless Resources.DisplayMetrics says otherwise.
    internal sealed class AndroidDeviceInfo : DeviceInfo
    {
        private readonly double _density;

        internal AndroidDeviceInfo(double density)
        {
            _density = density > 0 ? density : 2;
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(360 * _density, 640 * _density);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => _density;
    }

    // The platform's styles (TitleStyle ...) are not offered: an empty dictionary.
    internal sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    // Application.Properties, kept for the life of the process.
    internal sealed class PropertiesDeserializer : IDeserializer
    {
        private static readonly Dictionary<string, object> Saved = new Dictionary<string, object>();

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            lock (Saved)
            {
                return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(Saved));
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            lock (Saved)
            {
                Saved.Clear();
                foreach (var property in properties ?? new Dictionary<string, object>())
                {
                    Saved[property.Key] = property.Value;
                }
            }
            return Task.CompletedTask;
        }
    }

    // Forms' isolated storage (its image cache) in a folder of this machine.
    internal sealed class FolderStore : IIsolatedStorageFile
    {
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "xamarin-forms-store");

        private static string Full(string path) => Path.Combine(Root, path ?? string.Empty);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)) ?? Root);
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}
