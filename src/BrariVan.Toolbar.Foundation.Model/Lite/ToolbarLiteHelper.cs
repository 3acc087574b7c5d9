/*
 * Converts lite-channel data to and from text. A SAML pair goes out as JSON in SamlMessageDto,
 * holding Base64 of each value's UTF-8 text, and comes back as SecureStrings in a SamlCollection.
 * A LiteMessage is written as one ASCII JSON line per message and read back one line at a time.
 * Together, WriteMessage and ReadMessage form a newline-delimited protocol over a shared stream.
 */
using System;
using System.IO;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Security;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.Foundation.Model.Lite
{
    public static class ToolbarLiteHelper
    {
        private const int MessageBufferSize = 1024;
        private static Encoding MessageEncoding = Encoding.ASCII;

        /// <summary>
        /// A null value becomes an empty string rather than a JSON null, and DecodeSaml maps it
        /// back to null.
        /// </summary>
        private static string EncodeSaml(SecureString saml)
        {
            return saml != null
                ? Convert.ToBase64String(Encoding.UTF8.GetBytes(saml.ToPlainString()))
                : string.Empty;
        }

        /// <summary>
        /// Null or empty input yields null. Any other text must be valid Base64, or
        /// Convert.FromBase64String throws FormatException.
        /// </summary>
        private static SecureString DecodeSaml(string saml)
        {
            return !string.IsNullOrEmpty(saml) ? Encoding.UTF8.GetString(Convert.FromBase64String(saml)).ToSecureString() : null;
        }

        public static string EncodeSamls(SecureString webSsoSaml, SecureString cidpSaml)
        {
            var plainWebSsoSaml = EncodeSaml(webSsoSaml);
            var plainCidpSaml = EncodeSaml(cidpSaml);
            return JsonConvert.SerializeObject(new SamlMessageDto(plainWebSsoSaml, plainCidpSaml));
        }

        public static SamlCollection DecodeSamls(string message)
        {
            var samls = JsonConvert.DeserializeObject<SamlMessageDto>(message);
            var webSsoSaml = DecodeSaml(samls.WebSsoSamlBase64);
            var cidpSaml = DecodeSaml(samls.CidpSamlBase64);
            return new SamlCollection(webSsoSaml, cidpSaml);
        }

        public static async Task<LiteMessage> ReadMessage(Stream stream)
        {
            var message = await ReadLineAsync(stream);
            // A null line means the stream ended, and the caller receives it as a null message.
            return message == null ? null : JsonConvert.DeserializeObject<LiteMessage>(message);
        }

        /// <summary>
        /// Reads one byte per call so that nothing past the newline is taken from the stream, which
        /// leaves the next message intact for the following read.
        /// </summary>
        private static async Task<string> ReadLineAsync(Stream stream)
        {
            using (var bytes = new MemoryStream())
            {
                var buffer = new byte[1];
                while (await stream.ReadAsync(buffer, 0, 1) == 1)
                {
                    if (buffer[0] == (byte)'\n')
                    {
                        var line = MessageEncoding.GetString(bytes.ToArray());
                        // A trailing carriage return is dropped, so lines ending in \r\n and in \n
                        // both parse; for example, "abc\r\n" gives "abc".
                        return line.EndsWith("\r") ? line.Substring(0, line.Length - 1) : line;
                    }
                    bytes.WriteByte(buffer[0]);
                }
                // At end of stream, returns null when no bytes were pending, and otherwise returns
                // the unterminated last line as it is.
                return bytes.Length == 0 ? null : MessageEncoding.GetString(bytes.ToArray());
            }
        }

        public static void WriteMessage(Stream stream, LiteMessage message)
        {
            // leaveOpen is true, so disposing the writer flushes the line without closing the
            // caller's stream.
            using (var writer = new StreamWriter(stream, MessageEncoding, MessageBufferSize, true))
            {
                writer.WriteLine(JsonConvert.SerializeObject(message));
            }
        }
    }
}
