// Stand-in for the Xamarin.Forms Android platform: Forms.Init and FormsAppCompatActivity set up
// the platform services that Xamarin.Forms needs and show the app on the stand-in device
// (Phone.cs). It renders nothing natively; it is not Xamarin.Forms.Platform.Android.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Newtonsoft.Json;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new Platform.Android.PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResources>();
            DependencyService.Register<IDeserializer, Platform.Android.PropertiesFile>();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(typeof(Forms), Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Forms), Page.AlertSignalName, (page, alert) => Phone.Alert = alert);
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            Phone.App = application;
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Enable(application.MainPage);
            };
            Enable(application.MainPage);
        }

        /// <summary>Pages hold back DisplayAlert until the platform has enabled them.</summary>
        static void Enable(Page page)
        {
            ((IVisualElementController)page).IsPlatformEnabled = true;
            if (page is NavigationPage navigation)
                Enable(navigation.CurrentPage);
        }
    }

    class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !Phone.OnUiThread;

        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action)
        {
            if (Phone.OnUiThread)
                action();
            else
                Phone.Post(action);
        }

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        /// <summary>
        /// Every named size gives 14 in this stub; the Android platform of Forms gives a size for
        /// each NamedSize value.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

        public Color GetNamedColor(string name) => Color.Default;

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();

        /// <summary>
        /// Hashing, opening URIs, web streams and isolated storage throw NotSupportedException
        /// here; the Android platform provides each of them.
        /// </summary>
        public string GetHash(string input) => throw new NotSupportedException();

        public string GetMD5Hash(string input) => throw new NotSupportedException();

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) => throw new NotSupportedException();

        /// <summary>
        /// Device.StartTimer throws here; the Android platform runs the callback on the main thread
        /// each interval until it returns false.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();

        public void QuitApplication() => throw new NotSupportedException();
    }

    /// <summary>Sends the animation signals on the UI thread about every 16 ms while animations run.</summary>
    class PhoneTicker : Ticker
    {
        Timer timer;

        protected override void EnableTimer() => timer = new Timer(_ => Phone.Post(() => SendSignals()), null, 16, 16);

        protected override void DisableTimer() => timer?.Dispose();
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Keeps Application.Properties in the app's data folder: $ANDROID_DATA, else the user's local data folder.</summary>
    class PropertiesFile : IDeserializer
    {
        static string Folder => Environment.GetEnvironmentVariable("ANDROID_DATA") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "android-standin");

        static string FilePath => Path.Combine(Folder, "properties.json");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync() =>
            Task.FromResult(File.Exists(FilePath) ? JsonConvert.DeserializeObject<IDictionary<string, object>>(File.ReadAllText(FilePath)) : null);

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(properties));
            return Task.CompletedTask;
        }
    }
}
