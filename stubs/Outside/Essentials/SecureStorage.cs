// Stands in for Xamarin.Essentials.SecureStorage (the served package throws off-device): values kept
// in secure-storage.json in the app-data folder.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private static readonly object gate = new object();

        private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "secure-storage.json");

        private static Dictionary<string, string> Read() =>
            File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();

        public static Task<string> GetAsync(string key)
        {
            lock (gate)
            {
                return Task.FromResult(Read().TryGetValue(key, out var value) ? value : null);
            }
        }

        /// <summary>
        /// Values go to a plain JSON file, not the platform keystore, and a null value or empty key
        /// is accepted where Xamarin.Essentials throws ArgumentNullException.
        /// </summary>
        public static Task SetAsync(string key, string value)
        {
            lock (gate)
            {
                var values = Read();
                values[key] = value;
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
            }
            return Task.CompletedTask;
        }

        public static void RemoveAll()
        {
            lock (gate)
            {
                File.Delete(FilePath);
            }
        }
    }
}
