// Stand-in for the Xamarin.Essentials package, whose members throw off a phone. Only the members
// the app calls: FileSystem, Preferences (kept in a JSON file in the app's data folder), Connectivity,
// DeviceInfo, DevicePlatform, DeviceDisplay, Sms and Share (device parts: the host is told what
// would be sent or shared), ExperimentalFeatures.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        /// <summary>The app's data folder: WELVANOR_DATA, else the user's local application data.</summary>
        public static string AppDataDirectory
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("WELVANOR_DATA");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WELVANOR");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }
    }

    public static class Preferences
    {
        static readonly object gate = new object();
        static string loadedPath;
        static JObject loaded;
        static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        static JObject Load()
        {
            var path = FilePath;
            // A missing file is a fresh install, even in the same process.
            if (path != loadedPath || !File.Exists(path))
            {
                loaded = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
                loadedPath = path;
            }
            return loaded;
        }

        static T Read<T>(string key, T defaultValue)
        {
            lock (gate)
            {
                var token = Load()[key];
                return token == null || token.Type == JTokenType.Null ? defaultValue : token.ToObject<T>();
            }
        }

        static void Write<T>(string key, T value)
        {
            lock (gate)
            {
                var all = Load();
                if (value == null)
                    all.Remove(key);
                else
                    all[key] = JToken.FromObject(value);
                File.WriteAllText(FilePath, all.ToString(Formatting.Indented));
            }
        }

        public static string Get(string key, string defaultValue) => Read(key, defaultValue);
        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue);
        public static int Get(string key, int defaultValue) => Read(key, defaultValue);
        public static DateTime Get(string key, DateTime defaultValue) => Read(key, defaultValue);
        public static void Set(string key, string value) => Write(key, value);
        public static void Set(string key, bool value) => Write(key, value);
        public static void Set(string key, int value) => Write(key, value);
        public static void Set(string key, DateTime value) => Write(key, value);
    }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access) => NetworkAccess = access;
        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        static NetworkAccess access = NetworkAccess.Internet;

        /// <summary>Internet until the host switches the network off.</summary>
        public static NetworkAccess NetworkAccess
        {
            get => access;
            set
            {
                if (access == value)
                    return;
                access = value;
                ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(value));
            }
        }

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;
        DevicePlatform(string name) => this.name = name;
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public static DevicePlatform UWP { get; } = new DevicePlatform("UWP");
        public bool Equals(DevicePlatform other) => name == other.name;
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name;
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static Version Version { get; } = new Version(10, 0);
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height) { Width = width; Height = height; }
        public double Width { get; }
        public double Height { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo { get; } = new DisplayInfo(400, 800);
    }

    public class SmsMessage
    {
        public string Body { get; set; }
        public List<string> Recipients { get; set; }
    }

    public static class Sms
    {
        /// <summary>The device's SMS composer: the host shows the message.</summary>
        public static event Action<SmsMessage> Composing;

        public static Task ComposeAsync(SmsMessage message)
        {
            Composing?.Invoke(message);
            return Task.CompletedTask;
        }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath, string contentType)
        {
            FullPath = fullPath;
            ContentType = contentType;
        }
        public string FullPath { get; }
        public string ContentType { get; }
    }

    public class ShareFileRequest
    {
        public ShareFileRequest(string title, ShareFile file)
        {
            Title = title;
            File = file;
        }
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public static class Share
    {
        /// <summary>The device's share sheet: the host shows what would be shared.</summary>
        public static event Action<ShareFileRequest> Sharing;

        public static Task RequestAsync(ShareFileRequest request)
        {
            Sharing?.Invoke(request);
            return Task.CompletedTask;
        }
    }

    public static class ExperimentalFeatures
    {
        public static void Enable(params string[] featureNames) { }
    }
}
