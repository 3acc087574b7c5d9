/*
 * Loads an embedded resource, reverses a repeating-key XOR over its bytes, decodes the result as
 * UTF-8 and deserializes the JSON into a dictionary keyed by string.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.Foundation.Configuration.Locations
{
    internal static class ConfigReader
    {
        public static Dictionary<string, T> ReadConfigs<T>(string fileName, byte[] encryptionBytes)
        {
            var configContentBytes = EmbeddedResourceHelper.GetFileBytes(fileName, adjustPath: true);

            // The key repeats over the content, e.g. byte 5 with a 4-byte key uses key byte 1. XOR
            // is its own inverse, and an empty key throws DivideByZeroException.
            for (var byteIndex = 0; byteIndex < configContentBytes.Length; byteIndex++)
            {
                configContentBytes[byteIndex] = (byte)(configContentBytes[byteIndex] ^ encryptionBytes[byteIndex % (encryptionBytes.Length)]);
            }

            string configContent;
            using (var memoryStream = new MemoryStream(configContentBytes))
            using (var streamReader = new StreamReader(memoryStream, Encoding.UTF8))
            {
                configContent = streamReader.ReadToEnd();
            }

            return JsonConvert.DeserializeObject<Dictionary<string, T>>(configContent);
        }
    }
}
