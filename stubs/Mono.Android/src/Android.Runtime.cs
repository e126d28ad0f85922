// Stand-in for Android.Runtime (Mono.Android): the binding attributes the Android code carries, the resource-id
// hook that the generated Resource classes call, and HeadlessScreen, which is not in the real package: the
// device's screen for a machine without one. Everything Android would show (toasts, and through the Forms
// platform stand-in each page and dialog) is written to it as one text line.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        // Ids come from aapt at build time (see the Android resources target in stubs/), so there is no
        // library id table to merge at run time.
        public static void UpdateIdValues()
        {
        }
    }

    /// <summary>
    /// The screen. <see cref="Show"/> hands each line to the <see cref="Shown"/> handlers, or writes it to the
    /// console when nobody listens.
    /// </summary>
    public static class HeadlessScreen
    {
        public static event Action<string> Shown;

        public static void Show(string line)
        {
            var handlers = Shown;
            if (handlers == null)
            {
                Console.WriteLine(line);
            }
            else
            {
                handlers(line);
            }
        }
    }
}
