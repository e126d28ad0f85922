// Stand-in for the MonkeyCache.FileStore package: a cache that keeps each key as one JSON file in a folder.
using System;
using System.IO;
using Newtonsoft.Json;

namespace MonkeyCache.FileStore
{
    public class Barrel : IBarrel
    {
        /// <summary>Names the store folder; it must be set before Current is first used.</summary>
        public static string ApplicationId { get; set; }

        static readonly object s_gate = new object();
        static Barrel s_current;

        /// <summary>
        /// The store in &lt;base&gt;/&lt;ApplicationId&gt;, base being the MONKEYCACHE_DIR environment variable if set, else the
        /// local application data folder. The folder is fixed on first use (a later ApplicationId does not move it) and is
        /// chosen again only if MONKEYCACHE_DIR changes.
        /// </summary>
        public static IBarrel Current
        {
            get
            {
                lock (s_gate)
                {
                    var root = BaseFolder();
                    if (s_current == null || s_current._root != root)
                    {
                        if (string.IsNullOrWhiteSpace(ApplicationId))
                            throw new InvalidOperationException("Barrel.ApplicationId must be set before Barrel.Current is used.");
                        s_current = new Barrel(root, Path.Combine(root, ApplicationId));
                    }
                    return s_current;
                }
            }
        }

        static readonly JsonSerializerSettings s_json = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.None,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        readonly string _root;
        readonly string _folder;

        Barrel(string root, string folder)
        {
            _root = root;
            _folder = folder;
            Directory.CreateDirectory(_folder);
        }

        public T Get<T>(string key)
        {
            lock (s_gate)
            {
                var path = FileOf(key);
                if (!File.Exists(path))
                    return default(T);
                var entry = JsonConvert.DeserializeObject<Entry>(File.ReadAllText(path), s_json);
                if (entry == null || entry.ExpiresUtc <= DateTime.UtcNow || entry.Data == null)
                    return default(T);
                return JsonConvert.DeserializeObject<T>(entry.Data, s_json);
            }
        }

        public void Add<T>(string key, T data, TimeSpan expireIn, string uniqueId = null)
        {
            var json = JsonConvert.SerializeObject(data, s_json);
            lock (s_gate)
            {
                var entry = new Entry
                {
                    Key = key,
                    ExpiresUtc = Expiry(expireIn),
                    UniqueId = uniqueId,
                    Data = json,
                };
                Directory.CreateDirectory(_folder);
                File.WriteAllText(FileOf(key), JsonConvert.SerializeObject(entry, s_json));
            }
        }

        public void Empty(params string[] key)
        {
            lock (s_gate)
            {
                foreach (var k in key ?? new string[0])
                {
                    var path = FileOf(k);
                    if (File.Exists(path))
                        File.Delete(path);
                }
            }
        }

        public void EmptyAll()
        {
            lock (s_gate)
            {
                if (!Directory.Exists(_folder))
                    return;
                foreach (var path in Directory.GetFiles(_folder, "*.json"))
                    File.Delete(path);
            }
        }

        static DateTime Expiry(TimeSpan expireIn)
        {
            var now = DateTime.UtcNow;
            return expireIn >= DateTime.MaxValue - now ? DateTime.MaxValue : now + expireIn;
        }

        // Keys may hold any character, so the file name is the key escaped to a safe form.
        string FileOf(string key)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentException("A cache key must not be empty.", nameof(key));
            return Path.Combine(_folder, Uri.EscapeDataString(key) + ".json");
        }

        static string BaseFolder()
        {
            var dir = Environment.GetEnvironmentVariable("MONKEYCACHE_DIR");
            if (string.IsNullOrWhiteSpace(dir))
                dir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (string.IsNullOrWhiteSpace(dir))
                dir = Path.Combine(Path.GetTempPath(), "MonkeyCache");
            return dir;
        }

        class Entry
        {
            public string Key { get; set; }
            public DateTime ExpiresUtc { get; set; }
            public string UniqueId { get; set; }
            // The value's own JSON, kept as text so it is read back exactly as written.
            public string Data { get; set; }
        }
    }
}
