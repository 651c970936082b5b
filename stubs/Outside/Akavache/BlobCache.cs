// Stands in for Akavache: BlobCache.Secure, a key-value cache whose entries are JSON files in the
// app-data folder.
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace Akavache
{
    /// <summary>
    /// Values are kept as plain JSON text files here, whereas Akavache's BlobCache.Secure encrypts
    /// the data it stores.
    /// </summary>
    public class BlobCache
    {
        public static BlobCache Secure { get; } = new BlobCache("blobcache-secure");

        private readonly object gate = new object();
        private readonly string name;

        private BlobCache(string name)
        {
            this.name = name;
        }

        private string Folder => Path.Combine(FileSystem.AppDataDirectory, name);

        /// <summary>
        /// Emits the cached value first when there is one, then the fetched value, which is stored.
        /// </summary>
        public IObservable<T> GetAndFetchLatest<T>(string key, Func<IObservable<T>> fetchFunc) =>
            Observable.Defer(() =>
            {
                var path = Path.Combine(Folder, key + ".json");
                string json = null;
                lock (gate)
                {
                    if (File.Exists(path))
                    {
                        json = File.ReadAllText(path);
                    }
                }

                var cached = json == null ? Observable.Empty<T>() : Observable.Return(JsonConvert.DeserializeObject<T>(json));
                return cached.Concat(fetchFunc().Do(value =>
                {
                    lock (gate)
                    {
                        Directory.CreateDirectory(Folder);
                        File.WriteAllText(path, JsonConvert.SerializeObject(value));
                    }
                }));
            });

        public IObservable<Unit> InvalidateAll() =>
            Observable.Start(() =>
            {
                lock (gate)
                {
                    if (Directory.Exists(Folder))
                    {
                        Directory.Delete(Folder, true);
                    }
                }
            });
    }
}
