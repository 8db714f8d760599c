// Stand-in for Xamarin.Forms' Android Forms.Init (the Android platform cannot run here):
// installs the stand-in platform services, device info and system resources, starts the
// main-thread loop, loads the app's assemblies and registers their exported renderers,
// cells and dependencies. A second call does nothing.

using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static readonly object s_lock = new object();

        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            lock (s_lock)
            {
                if (IsInitialized)
                {
                    return;
                }

                MainThread.EnsureStarted();

                Device.PlatformServices = new AndroidPlatformServices();
                Device.Info = new AndroidDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);

                LoadAppAssemblies(activity);

                DependencyService.Register<ISystemResourcesProvider, AndroidSystemResourcesProvider>();

                Registrar.RegisterAll(new[]
                {
                    typeof(ExportRendererAttribute),
                    typeof(ExportCellAttribute),
                    typeof(ExportImageSourceHandlerAttribute)
                });

                IsInitialized = true;
            }
        }

        // On a device the whole app package is loaded at start-up; here the app's own
        // assemblies are loaded so that their exported attributes can be found.
        static void LoadAppAssemblies(Context activity)
        {
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var pending = new Stack<Assembly>();
            var entry = Assembly.GetEntryAssembly();
            if (entry != null)
            {
                pending.Push(entry);
            }

            if (activity != null)
            {
                pending.Push(activity.GetType().Assembly);
            }

            while (pending.Count > 0)
            {
                var assembly = pending.Pop();
                if (!seen.Add(assembly.GetName().Name))
                {
                    continue;
                }

                foreach (var reference in assembly.GetReferencedAssemblies())
                {
                    if (seen.Contains(reference.Name) || IsFrameworkAssembly(reference.Name))
                    {
                        continue;
                    }

                    try
                    {
                        pending.Push(Assembly.Load(reference));
                    }
                    catch (Exception)
                    {
                        // An assembly that cannot be loaded has nothing to register.
                        seen.Add(reference.Name);
                    }
                }
            }
        }

        static bool IsFrameworkAssembly(string name)
        {
            return name == "mscorlib" || name == "netstandard"
                || name.StartsWith("System", StringComparison.Ordinal)
                || name.StartsWith("Microsoft.", StringComparison.Ordinal);
        }
    }
}
