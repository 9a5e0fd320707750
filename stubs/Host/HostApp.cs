// Boots the app the way the phone's platform does: Xamarin.Forms' platform services on one UI
// thread, the device parts, the app's start, sleep and resume, the pages' appearing, and the
// dialogs the app shows (answered by the user through the text screen).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Plugin.Contacts;
using Plugin.Logger;
using WELVANOR.Core.Services.Audio;
using WELVANOR.Helpers;
using WELVANOR.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace WELVANOR.Host
{
    /// <summary>A dialog the app waits on: an alert, an action sheet or a prompt.</summary>
    public sealed class Dialog
    {
        public string Kind { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public List<string> Choices { get; set; } = new List<string>();
        public Action<string> Answer { get; set; }

        public override string ToString() =>
            $"[{Kind}] {Title}{(string.IsNullOrEmpty(Message) ? "" : ": " + Message)}  choices: {string.Join(" / ", Choices.Select(c => c ?? "(text)"))}";
    }

    public sealed class HostApp : IDisposable
    {
        static readonly object bootGate = new object();
        // MessagingCenter holds its subscribers weakly: this one lives as long as the process.
        static readonly object subscriber = new object();
        static bool booted;

        public static UiThread Ui { get; private set; }
        public static DeviceLog Device { get; private set; }
        public static HostNavigation Navigation { get; private set; }
        public static List<Dialog> Dialogs { get; } = new List<Dialog>();
        public static List<Exception> Errors { get; } = new List<Exception>();

        public App App { get; private set; }

        /// <summary>Once a process: what the platform sets up before the app starts.</summary>
        public static void Boot()
        {
            lock (bootGate)
            {
                if (booted)
                    return;
                booted = true;
                Ui = new UiThread();
                Device = new DeviceLog();
                Navigation = new HostNavigation();
                Ui.Error += e =>
                {
                    lock (Errors) Errors.Add(e);
                    Device.Add($"error: {e.GetType().Name}: {e.Message}");
                };
                Xamarin.Forms.Device.PlatformServices = new HostPlatformServices(Ui, Device);
                Xamarin.Forms.Device.Info = new HostDeviceInfo();
                Xamarin.Forms.Device.SetIdiom(TargetIdiom.Phone);
                // Loaded as the platform does, so the dependency service finds the resource loader
                // StyleSheet.FromResource asks for.
                _ = typeof(Xamarin.Forms.Xaml.Extensions).Assembly;
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(new HostSystemResources());
                DependencyService.RegisterSingleton<IToastMessage>(new HostToast(Device));
                DependencyService.RegisterSingleton<IAndroidPhoneDialer>(new HostDialer(Device));
                HostAudioPlayer.Device = Device;
                CrossLogger.Current.LogFilePath = Path.Combine(FileSystem.AppDataDirectory, TextHelper.LogFileName);
                CrossContacts.Current.FilePath = Path.Combine(AppContext.BaseDirectory, "device-contacts.json");
                Sms.Composing += message => Device.Add($"sms to {string.Join(", ", message.Recipients)}");
                Share.Sharing += request => Device.Add($"share \"{request.Title}\": {request.File.FullPath} ({request.File.ContentType}, {new FileInfo(request.File.FullPath).Length} bytes)");

                MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, "Xamarin.SendAlert", (page, args) => AddDialog(new Dialog
                {
                    Kind = "alert", Title = args.Title, Message = args.Message,
                    Choices = new[] { args.Accept, args.Cancel }.Where(c => c != null).ToList(),
                    Answer = choice => args.SetResult(args.Accept != null && string.Equals(choice, args.Accept, StringComparison.OrdinalIgnoreCase))
                }));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, "Xamarin.ShowActionSheet", (page, args) => AddDialog(new Dialog
                {
                    Kind = "choose", Title = args.Title,
                    Choices = args.Buttons.Concat(new[] { args.Destruction, args.Cancel }).Where(c => c != null).ToList(),
                    Answer = choice => args.SetResult(args.Buttons.Concat(new[] { args.Destruction, args.Cancel }).FirstOrDefault(c => string.Equals(c, choice, StringComparison.OrdinalIgnoreCase)) ?? args.Cancel)
                }));
                MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, "Xamarin.SendPrompt", (page, args) => AddDialog(new Dialog
                {
                    Kind = "prompt", Title = args.Title, Message = args.Message,
                    Choices = new List<string> { null, args.Cancel },
                    Answer = text => args.SetResult(string.Equals(text, args.Cancel, StringComparison.OrdinalIgnoreCase) ? null : text)
                }));
            }
        }

        static void AddDialog(Dialog dialog)
        {
            lock (Dialogs) Dialogs.Add(dialog);
        }

        /// <summary>
        /// Points the app at the stand-in server when no host of the user's own is stored: the app's
        /// default host, or the one this host stored on an earlier start.
        /// </summary>
        public static void PointAt(string serverHost, string voicemailBase)
        {
            var marker = Path.Combine(FileSystem.AppDataDirectory, "host-server.txt");
            var stored = Settings.DefaultHostConnection;
            var ours = File.Exists(marker) ? File.ReadAllText(marker) : null;
            if (stored != Services.Endpoint.DefaultHost && stored != ours)
                return;
            Settings.DefaultHostConnection = serverHost;
            Settings.IsSecureConnection = false;
            Settings.VoicemailApiBase = voicemailBase;
            File.WriteAllText(marker, serverHost);
        }

        /// <summary>Creates the app, sends its start and shows its main page.</summary>
        public static HostApp Start()
        {
            Boot();
            var host = new HostApp();
            Ui.Invoke(() =>
            {
                App.Services.Register<IAudioPlayer, HostAudioPlayer>();
                host.App = new App();
                host.App.NavigationProxy.Inner = Navigation;
                host.App.PropertyChanging += (s, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage))
                        Disappear(host.App.MainPage);
                };
                host.App.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage))
                    {
                        Navigation.Reset();
                        // The platform lays the new page out first: it appears after the code that set it.
                        var page = host.App.MainPage;
                        Ui.Post(() => { if (host.App.MainPage == page) Appear(page); });
                    }
                };
                Navigation.Reset();
                host.App.SendStart();
                Appear(host.App.MainPage);
            });
            Ui.WaitIdle();
            return host;
        }

        public void Sleep() => Ui.Invoke(() => App.SendSleep());

        public void Resume() => Ui.Invoke(() => App.SendResume());

        /// <summary>The app's process ends: its connections close and its timers stop.</summary>
        public void Dispose()
        {
            Ui.Invoke(() => Base.BaseObjectLocator.CleanInstance());
            lock (Dialogs) Dialogs.Clear();
        }

        /// <summary>The page shows: the platform enables it and the pages it holds, then sends appearing.</summary>
        public static void Appear(Page page)
        {
            if (page == null)
                return;
            page.IsPlatformEnabled = true;
            page.SendAppearing();
            foreach (var inner in Shown(page))
                Appear(inner);
        }

        public static void Disappear(Page page)
        {
            if (page == null)
                return;
            foreach (var inner in Shown(page))
                Disappear(inner);
            page.SendDisappearing();
        }

        static readonly HashSet<Page> hooked = new HashSet<Page>();

        /// <summary>
        /// Follows what a container changes by itself: the drawer opening and closing, a page
        /// pushed onto or popped off a navigation page.
        /// </summary>
        static void Hook(Page page)
        {
            if (!hooked.Add(page))
                return;
            switch (page)
            {
                case FlyoutPage flyout:
                    flyout.IsPresentedChanged += (s, e) =>
                    {
                        if (flyout.IsPresented) Appear(flyout.Flyout);
                        else Disappear(flyout.Flyout);
                    };
                    break;
                case NavigationPage navigation:
                    navigation.Pushed += (s, e) =>
                    {
                        var stack = navigation.Navigation.NavigationStack;
                        if (stack.Count > 1) Disappear(stack[stack.Count - 2]);
                        Appear(e.Page);
                    };
                    navigation.Popped += (s, e) =>
                    {
                        Disappear(e.Page);
                        Appear(navigation.CurrentPage);
                    };
                    break;
            }
        }

        /// <summary>The pages a container shows with it.</summary>
        static IEnumerable<Page> Shown(Page page)
        {
            Hook(page);
            switch (page)
            {
                case FlyoutPage flyout:
                    if (flyout.IsPresented) yield return flyout.Flyout;
                    yield return flyout.Detail;
                    break;
                case NavigationPage navigation:
                    yield return navigation.CurrentPage;
                    break;
                case TabbedPage tabbed:
                    foreach (var child in tabbed.Children)
                        child.IsPlatformEnabled = true;
                    yield return tabbed.CurrentPage;
                    break;
            }
        }
    }
}
