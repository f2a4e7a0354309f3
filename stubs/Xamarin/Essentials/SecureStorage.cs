// Stand-in for Xamarin.Essentials.SecureStorage: on Android the values are kept encrypted with a key of the
// device's keystore; here they are kept in a file in the data folder, so they outlast a restart as on the phone.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Host;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static string path => Path.Combine(Phone.DataFolder, "securestorage.json");

        /// <summary>
        /// Null when nothing is kept under the key.
        /// </summary>
        public static Task<string> GetAsync(string key)
        {
            return Task.FromResult(read().TryGetValue(key, out string value) ? value : null);
        }

        public static Task SetAsync(string key, string value)
        {
            Dictionary<string, string> values = read();
            values[key] = value;
            write(values);
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            Dictionary<string, string> values = read();
            bool removed = values.Remove(key);
            write(values);
            return removed;
        }

        static Dictionary<string, string> read()
        {
            return File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
        }

        static void write(Dictionary<string, string> values)
        {
            Directory.CreateDirectory(Phone.DataFolder);
            File.WriteAllText(path, JsonSerializer.Serialize(values));
        }
    }
}
