// Stand-in for Xamarin.Forms.Forms of Xamarin.Forms.Platform.Android: Init sets up Xamarin.Forms for the
// device stand-in (platform services, system resources, the store of Application.Properties).
using System;
using System.Reflection;
using Android.Content;
using Android.OS;
using Host;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static bool resolving;

        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesStore>();
            // The fonts that the app exports ([assembly: ExportFont]) and their loader, as Android's Init registers them.
            Registrar.Registered.Register(typeof(EmbeddedFont), typeof(Platform.Android.EmbeddedFontLoader));
            Registrar.RegisterAll(new[] { typeof(ExportFontAttribute) });

            // XAML names the SkiaSharp views by their assembly, SkiaSharp.Views.Forms; their stand-ins
            // are in this one.
            if (!resolving)
            {
                resolving = true;
                AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
                    new AssemblyName(args.Name).Name == "SkiaSharp.Views.Forms" ? typeof(SkiaSharp.Views.Forms.SKCanvasView).Assembly : null;
            }
        }
    }
}
