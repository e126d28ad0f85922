// Stand-in for the Forms Android platform's system resources (the Device.Styles text styles, at Android's
// sizes) and its Application.Properties store (a file in the app's folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class HeadlessSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            // Device.Styles is internal; its public *StyleKey fields name the keys the styles look up.
            var keys = typeof(Device).GetNestedType("Styles", BindingFlags.NonPublic | BindingFlags.Public)
                .GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.FieldType == typeof(string) && f.Name.EndsWith("StyleKey", StringComparison.Ordinal))
                .Select(f => (string)f.GetValue(null));
            foreach (var key in keys)
            {
                resources[key] = TextStyle(key);
            }
            return resources;
        }

        private static Style TextStyle(string key)
        {
            var size = key.StartsWith("Title", StringComparison.Ordinal) ? 24
                : key.StartsWith("Subtitle", StringComparison.Ordinal) ? 16
                : key.StartsWith("Caption", StringComparison.Ordinal) ? 12
                : key.StartsWith("ListItemDetail", StringComparison.Ordinal) ? 14
                : 16;
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = (double)size });
            return style;
        }
    }

    internal sealed class HeadlessDeserializer : IDeserializer
    {
        private const string FileName = "PropertyStore.forms";
        private static readonly object Gate = new object();

        private static string FilePath => Path.Combine(HeadlessPlatform.AppDataDirectory, FileName);

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            lock (Gate)
            {
                IDictionary<string, object> properties = null;
                if (File.Exists(FilePath))
                {
                    try
                    {
                        using (var stream = File.OpenRead(FilePath))
                        {
                            properties = (Dictionary<string, object>)Serializer().ReadObject(stream);
                        }
                    }
                    catch (SerializationException)
                    {
                        // A damaged store starts empty, as the platform's does.
                    }
                }
                return Task.FromResult(properties);
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            lock (Gate)
            {
                Directory.CreateDirectory(HeadlessPlatform.AppDataDirectory);
                var temp = FilePath + ".tmp";
                using (var stream = File.Create(temp))
                {
                    Serializer().WriteObject(stream, new Dictionary<string, object>(properties));
                }
                File.Move(temp, FilePath, true);
            }
            return Task.CompletedTask;
        }

        private static DataContractSerializer Serializer() => new DataContractSerializer(typeof(Dictionary<string, object>));
    }
}
