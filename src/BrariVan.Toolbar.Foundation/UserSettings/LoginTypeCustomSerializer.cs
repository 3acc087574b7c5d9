/*
 * Converts the nullable LoginType settings to and from a single XML attribute through a two-way
 * table of fixed strings, and YAXLib calls it for properties marked with this serializer. Only the
 * attribute methods are implemented; the element and value methods throw NotSupportedException.
 */
using System.Xml.Linq;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Collections;
using YAXLib;

namespace BrariVan.Toolbar.Foundation.UserSettings
{
    public class LoginTypeCustomSerializer : ICustomSerializer<LoginType?>
    {
        /// <summary>
        /// The forward side gives the stored text for a LoginType, and Reverse turns stored text
        /// back; some stored names differ from the enum names, for example Password is written as
        /// "WebSSO" and SecurId as "DBRAS".
        /// </summary>
        private static readonly BiDictionary<LoginType, string> LoginTypeMap =
            new BiDictionary<LoginType, string>
            {
                { LoginType.Password, "WebSSO" },
                { LoginType.SecurId, "DBRAS" },
                { LoginType.Smartcard, "Smartcard" },
                { LoginType.Digipass, "Digipass" },
                { LoginType.NorteNo, "NorteNo" },
                { LoginType.IntegratedWindowsAuthentication, "IntegratedWindowsAuthentication" },
                { LoginType.BotIWA, "BotIWA" },
                { LoginType.WebSsoLess, "WebSsoLess" },
                { LoginType.AzureMFA, "AzureMFA" },
                { LoginType.LinkedSecondaryLogin, "LinkedSecondaryLogin" }
            };


        public void SerializeToAttribute(LoginType? loginType, XAttribute attrToFill)
        {
            // A null value removes the attribute from its element instead of writing an empty
            // string, so an unset login type leaves no attribute in the XML.
            if (!loginType.HasValue)
            {
                attrToFill.Remove();
                return;
            }
            attrToFill.SetValue(LoginTypeMap[loginType.Value]);
        }

        public LoginType? DeserializeFromAttribute(XAttribute attrib)
        {
            var stringValue = attrib.Value;
            // Empty and unrecognised strings both yield null instead of throwing: "DBRAS" returns
            // SecurId, but "Password" returns null, because only the stored name "WebSSO" is in
            // the reverse map.
            if (!string.IsNullOrEmpty(stringValue) && LoginTypeMap.Reverse.ContainsKey(stringValue))
            {
                return LoginTypeMap.Reverse[stringValue];
            }
            return null;
        }

        // not used in this particular serialization
        public void SerializeToElement(LoginType? objectToSerialize, XElement elemToFill)
        {
            throw new System.NotSupportedException();
        }

        public string SerializeToValue(LoginType? objectToSerialize)
        {
            throw new System.NotSupportedException();
        }

        public LoginType? DeserializeFromElement(XElement element)
        {
            throw new System.NotSupportedException();
        }

        public LoginType? DeserializeFromValue(string value)
        {
            throw new System.NotSupportedException();
        }
    }
}
