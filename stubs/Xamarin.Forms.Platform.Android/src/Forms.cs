// Stand-in for Xamarin.Forms.Forms of the Forms Android platform (Xamarin.Forms.Platform.Android.dll):
// SetFlags and Init. Init installs the headless platform for Xamarin.Forms.Core: Device.PlatformServices
// (main thread, timers, sizes, storage), Device.Info (the activity's screen), the phone idiom, the flags,
// the system resources and Application.Properties store, and registers what the app's assemblies export
// ([assembly: Dependency], renderers, effects) as the platform does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        private static readonly List<string> Flags = new List<string>();
        private static bool logging;

        public static bool IsInitialized { get; private set; }

        public static void SetFlags(params string[] flags)
        {
            Flags.AddRange(flags.Where(f => !Flags.Contains(f)));
        }

        public static void Init(Context activity, Bundle bundle)
        {
            if (!(activity is global::Android.App.Activity current))
            {
                throw new ArgumentException("Forms.Init needs the activity.", nameof(activity));
            }
            Device.PlatformServices = new HeadlessPlatformServices(current);
            Device.Info = new HeadlessDeviceInfo(current.Resources.DisplayMetrics);
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(Flags.ToList());
            if (!logging)
            {
                logging = true;
                Log.Listeners.Add(new DelegateLogListener((category, message) => global::Android.Util.Log.Warn(category, message)));
            }
            DependencyService.Register<ISystemResourcesProvider, HeadlessSystemResourcesProvider>();
            DependencyService.Register<IDeserializer, HeadlessDeserializer>();
            LoadReferences(current.GetType().Assembly);
            // No renderers exist without a screen; the scan still registers dependencies and effects.
            Registrar.RegisterAll(Array.Empty<Type>());
            HeadlessPlatform.Init();
            IsInitialized = true;
        }

        // An app's assemblies are all on the device; here the runtime loads them when first touched, so the
        // app's references are loaded now for the registration scan to see them.
        private static void LoadReferences(Assembly root)
        {
            var seen = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            var pending = new Stack<Assembly>();
            pending.Push(root);
            while (pending.Count > 0)
            {
                foreach (var name in pending.Pop().GetReferencedAssemblies())
                {
                    if (!seen.Add(name.Name) || IsFramework(name.Name))
                    {
                        continue;
                    }
                    try
                    {
                        pending.Push(Assembly.Load(name));
                    }
                    catch (Exception e) when (e is System.IO.FileNotFoundException || e is BadImageFormatException || e is System.IO.FileLoadException)
                    {
                    }
                }
            }
        }

        private static bool IsFramework(string name) => name == "netstandard" || name == "mscorlib"
            || name.StartsWith("System.", StringComparison.Ordinal) || name.StartsWith("Microsoft.", StringComparison.Ordinal);
    }
}
