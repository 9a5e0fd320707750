// The phone platform's stand-in: what Xamarin.Forms asks of a platform (main thread, timers,
// sizes, URIs), and the device parts the app asks for (toast, dialer, audio player). Device
// actions are told in Device.Log, which the text screen prints.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using WELVANOR.Core.Services.Audio;
using WELVANOR.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace WELVANOR.Host
{
    /// <summary>What the device did that a user would see or hear outside the app's pages.</summary>
    public sealed class DeviceLog
    {
        readonly List<string> lines = new List<string>();

        public void Add(string line)
        {
            lock (lines) lines.Add(line);
        }

        /// <summary>The lines told since the last call.</summary>
        public List<string> Take()
        {
            lock (lines)
            {
                var taken = new List<string>(lines);
                lines.Clear();
                return taken;
            }
        }

        public List<string> All { get; } = new List<string>();
    }

    public sealed class HostPlatformServices : IPlatformServices
    {
        readonly UiThread ui;
        readonly DeviceLog device;

        public HostPlatformServices(UiThread ui, DeviceLog device)
        {
            this.ui = ui;
            this.device = device;
        }

        public bool IsInvokeRequired => !ui.IsCurrent;
        /// <summary>
        /// The theme is always Light here, whatever setting the device would report on a phone.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => ui.Post(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => ui.Post(() =>
            {
                if (timer != null && !callback())
                {
                    timer.Dispose();
                    timer = null;
                }
            }), null, interval, interval);
        }

        public Ticker CreateTicker() => new HostTicker(ui);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        /// <summary>
        /// Named font sizes are fixed numbers here, whatever the element type or useOldSizes, so
        /// Default and any size not listed give 14.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                default: return 14;
            }
        }

        /// <summary>
        /// Every named colour gives Color.Default, so no platform colour is ever looked up.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
        /// <summary>
        /// This stub offers no isolated storage: any call throws NotSupportedException.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => device.Add($"open {uri}");
        public void QuitApplication() { }
        /// <summary>
        /// Every native view measures as 100 by 20 here, whatever it holds and whatever the width
        /// and height constraints.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
    }

    sealed class HostTicker : Ticker
    {
        readonly UiThread ui;
        Timer timer;

        public HostTicker(UiThread ui) => this.ui = ui;

        protected override void EnableTimer() => timer = new Timer(_ => ui.Post(() => SendSignals()), null, 16, 16);

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    sealed class HostDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// The screen is fixed at 1080 by 2160 pixels, or 400 by 800 scaled, rather than read from
        /// hardware.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 2160);
        public override Size ScaledScreenSize => new Size(400, 800);
        public override double ScalingFactor => 2.7;
    }

    sealed class HostSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    sealed class HostToast : IToastMessage
    {
        readonly DeviceLog device;
        public HostToast(DeviceLog device) => this.device = device;
        public void LongAlert(string message) => device.Add($"toast: {message} (long)");
        public void ShortAlert(string message) => device.Add($"toast: {message}");
    }

    sealed class HostDialer : IAndroidPhoneDialer
    {
        readonly DeviceLog device;
        public HostDialer(DeviceLog device) => this.device = device;
        public void PlaceDirectPhoneCall(string number) => device.Add($"dialing {number}");
    }

    /// <summary>
    /// The device's audio output: it reads the stream's length and advances its position on a
    /// timer while playing; nothing is heard.
    /// </summary>
    public sealed class HostAudioPlayer : IAudioPlayer, IAudioPlayerInitializer
    {
        static readonly TimeSpan tick = TimeSpan.FromMilliseconds(100);
        readonly object gate = new object();
        Timer timer;
        double position;

        public static DeviceLog Device { get; set; }

        public event EventHandler PlaybackEnded;
        public double Duration { get; private set; }
        public double CurrentPosition { get { lock (gate) return position; } }
        public double Volume { get; set; } = 1;
        public double Balance { get; set; }
        public bool IsPlaying { get; private set; }
        public bool Loop { get; set; }
        public bool CanSeek => true;
        public OutputSpeakerType Speaker { get; private set; }

        public void Initialize(AudioSettingContext audioSettingContext) => Speaker = audioSettingContext.OutputSpeakerType;

        /// <summary>A PCM WAV's length comes from its header; other audio is taken as 16 kB a second.</summary>
        public bool Load(Stream audioStream)
        {
            using var memory = new MemoryStream();
            audioStream.CopyTo(memory);
            var bytes = memory.ToArray();
            var isWav = bytes.Length >= 44 && Encoding.ASCII.GetString(bytes, 0, 4) == "RIFF";
            Duration = isWav ? (bytes.Length - 44) / (double)BitConverter.ToInt32(bytes, 28) : bytes.Length / 16000.0;
            position = 0;
            return true;
        }

        public bool Load(string fileName)
        {
            using var file = File.OpenRead(fileName);
            return Load(file);
        }

        public void Play()
        {
            lock (gate)
            {
                if (position >= Duration)
                    position = 0;
                IsPlaying = true;
                timer ??= new Timer(_ => Advance(), null, tick, tick);
            }
            Device?.Add($"audio: playing on the {(Speaker == OutputSpeakerType.Main ? "loudspeaker" : "ear speaker")} from {position:0.0} s of {Duration:0.0} s");
        }

        void Advance()
        {
            var ended = false;
            lock (gate)
            {
                if (!IsPlaying)
                    return;
                position = Math.Min(Duration, position + tick.TotalSeconds);
                // Loop is never read, so playback stops at the end even when Loop is set.
                if (position >= Duration)
                {
                    ended = true;
                    StopTimer();
                }
            }
            if (ended)
            {
                Device?.Add("audio: played to the end");
                PlaybackEnded?.Invoke(this, EventArgs.Empty);
            }
        }

        void StopTimer()
        {
            IsPlaying = false;
            timer?.Dispose();
            timer = null;
        }

        public void Pause()
        {
            lock (gate) StopTimer();
        }

        public void Stop()
        {
            lock (gate)
            {
                StopTimer();
                position = 0;
            }
        }

        public void Seek(double seconds)
        {
            lock (gate) position = Math.Max(0, Math.Min(Duration, seconds));
        }

        public void Dispose()
        {
            lock (gate) StopTimer();
        }
    }
}
