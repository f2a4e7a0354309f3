// Stand-in for the Android platform services of Xamarin.Forms (Device.PlatformServices, the system resources and
// the store of Application.Properties): the main thread is the device's command loop, and the properties are kept
// in a file in the data folder, so they outlast a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Host;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !Phone.OnMainThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light here; on Android this follows the device's night-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action)
        {
            Phone.Looper.Post(state => action(), null);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Phone.Looper.StartTimer(interval, callback);
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        /// <summary>
        /// Android's text sizes, in scaled pixels.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            // Every name gives Color.Default here; the Android services map Android's named
            // platform colors, such as the accent color, to their values.
            return Color.Default;
        }

        public void OpenUriAction(Uri uri)
        {
            Xamarin.Essentials.Browser.OpenAsync(uri, Xamarin.Essentials.BrowserLaunchMode.SystemPreferred);
        }

        public void QuitApplication()
        {
            Phone.Activity.Finish();
        }

        /// <summary>
        /// Views are not measured: there is no renderer to measure them.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return new SizeRequest();
        }

        public Ticker CreateTicker()
        {
            throw new NotSupportedException("animations are not run on the device stand-in");
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        }

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            return new HttpClient().GetStreamAsync(uri, cancellationToken);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new IsolatedStorage();
        }
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary();
        }
    }

    class PropertiesStore : IDeserializer
    {
        static string path => Path.Combine(Phone.DataFolder, "properties.xml");

        static readonly DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!File.Exists(path))
                return Task.FromResult<IDictionary<string, object>>(null);
            using (FileStream stream = File.OpenRead(path))
                return Task.FromResult<IDictionary<string, object>>((Dictionary<string, object>)serializer.ReadObject(stream));
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(Phone.DataFolder);
            using (FileStream stream = File.Create(path))
                serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            return Task.CompletedTask;
        }
    }
}
