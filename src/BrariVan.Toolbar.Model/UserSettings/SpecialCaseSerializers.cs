/*
 * Custom YAXLib serializers that only handle values stored as XML attributes; their element and
 * plain-value methods throw NotSupportedException. LoginTypeCustomSerializer maps each login type
 * to a fixed text through a two-way dictionary. The generic DontSerializeEmptySerializer drops the
 * attribute entirely when a value counts as empty, and its subclasses define what empty means and
 * how text is parsed back. The settings structs pick these classes through YAXCustomSerializer
 * attributes.
 */
using System.Xml.Linq;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Collections;
using YAXLib;

namespace BrariVan.Toolbar.Model.UserSettings
{
    public class LoginTypeCustomSerializer : ICustomSerializer<LoginType?>
    {
        /// <summary>
        /// The forward lookup gives the text written to XML and Reverse turns it back into the
        /// enum, so each text must appear only once. Some texts differ in case from the enum names,
        /// e.g. AzureMfa is stored as AzureMFA.
        /// </summary>
        private static readonly BiDictionary<LoginType, string> LoginTypeMap = new BiDictionary<LoginType, string>
            {
                {LoginType.WebSso, "WebSSO"},
                {LoginType.Dbras, "DBRAS"},
                {LoginType.Smartcard, "Smartcard"},
                {LoginType.Digipass, "Digipass"},
                {LoginType.Norteno, "NorteNo"},
                {LoginType.IntegratedWindowsAuthentication, "IntegratedWindowsAuthentication"},
                {LoginType.BotIwa, "BotIWA"},
                {LoginType.WebSsoLess, "WebSsoLess"},
                {LoginType.AzureMfa, "AzureMFA"},
                {LoginType.LinkedSecondaryLogin, "LinkedSecondaryLogin"}
            };
        public void SerializeToAttribute(LoginType? loginType, XAttribute attrToFill)
        {
            if (loginType == null)
            {
                // Removing the attribute from its parent leaves no trace of a null login type in
                // the XML, rather than writing an empty value.
                attrToFill.Remove();
                return;
            }

            attrToFill.SetValue(LoginTypeMap[loginType.Value]);
        }

        public LoginType? DeserializeFromAttribute(XAttribute attrib)
        {
            string loginType = attrib.Value;
            // Empty or unmapped texts, such as the enum name AzureMfa instead of AzureMFA, yield
            // null instead of throwing.
            if (!string.IsNullOrEmpty(loginType) && LoginTypeMap.Reverse.ContainsKey(loginType))
            {
                return LoginTypeMap.Reverse[loginType];
            }

            return null;
        }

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

    public class DontSerializeEmptyStringSerializer : DontSerializeEmptySerializer<string>
    {
        protected override bool IsNull(string value)
        {
            // Empty is treated like null, so an empty string is never written and an empty
            // attribute reads back as null.
            return string.IsNullOrEmpty(value);
        }

        protected override string FromString(string value)
        {
            return value;
        }
    }

    public class DontSerializeEmptyShutdownReasonSerializer : DontSerializeEmptySerializer<ShutdownReason?>
    {
        protected override bool IsNull(ShutdownReason? value)
        {
            return value == null;
        }

        protected override ShutdownReason? FromString(string value)
        {
            ShutdownReason shutdownReason;
            // Text that doesn't parse as a ShutdownReason reads back as null.
            if (!string.IsNullOrEmpty(value) && System.Enum.TryParse(value, out shutdownReason))
            {
                return shutdownReason;
            }

            return null;
        }
    }

    public abstract class DontSerializeEmptySerializer<T> : ICustomSerializer<T>
    {
        protected abstract T FromString(string value);

        public virtual void SerializeToAttribute(T objectToSerialize, XAttribute attrToFill)
        {
            if (IsNull(objectToSerialize))
            {
                attrToFill.Remove();
                return;
            }

            attrToFill.SetValue(objectToSerialize);
        }

        public void SerializeToElement(T objectToSerialize, XElement elemToFill)
        {
            throw new System.NotSupportedException();
        }

        public string SerializeToValue(T objectToSerialize)
        {
            throw new System.NotSupportedException();
        }

        public virtual T DeserializeFromAttribute(XAttribute attrib)
        {
            string value = attrib.Value;
            // FromString runs twice, once for the check and once for the result. A value judged
            // empty returns default(T), which is null for the string and nullable types used here.
            if (IsNull(FromString(value)))
            {
                return default(T);
            }

            return FromString(value);
        }

        public T DeserializeFromElement(XElement element)
        {
            throw new System.NotSupportedException();
        }

        public T DeserializeFromValue(string value)
        {
            throw new System.NotSupportedException();
        }

        protected virtual bool IsNull(T value)
        {
            return value == null;
        }
    }
}
