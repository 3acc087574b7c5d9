using Newtonsoft.Json;

using Xilium.CefGlue;

namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common.Messages
{
    /// <summary>
    /// Provides interface for providing generic messages.
    /// </summary>
    /// <typeparam name="T">Type of message.</typeparam>
    public interface IGenericMessageProvider<T>
    {
        /// <summary>
        /// Tries parse message.
        /// </summary>
        /// <param name="message">Incoming message.</param>
        /// <param name="value">Message content.</param>
        bool TryParseMessage(CefProcessMessage message, out T value);
    }

    /// <summary>
    /// Generic process message.
    /// </summary>
    public class GenericMessage
    {
        /// <summary>
        /// Gets cef process message name 
        /// </summary>
        public string MessageName { get; }

        /// <summary>
        /// Gets message id
        /// </summary>
        public string MessageId { get; }

        #region GenericMessage

        /// <summary>
        /// Private so that instances come only from Create or TryParseMessage.
        /// </summary>
        private GenericMessage(string messageName, string messageId)
        {
            this.MessageName = messageName;
            this.MessageId = messageId;
        }

        /// <summary>
        /// Creates the message instance.
        /// </summary>
        public static GenericMessage Create(string messageName, string messageId)
        {
            return new GenericMessage(messageName, messageId);
        }

        /// <summary>
        /// Tries parse message.
        /// </summary>
        /// <param name="message">Incoming message.</param>
        /// <param name="value">Message content.</param>
        /// <param name="messageName">Message name.</param>
        public static bool TryParseMessage(CefProcessMessage message, string messageName, out GenericMessage value)
        {
            if (message.Name != messageName)
            {
                value = null;
                return false;
            }

            // Slot 0 is the correlation id, and it is the only argument this type carries.
            string messageId = message.Arguments.GetString(0);

            // The expected name is stored, and it equals message.Name because of the check above.
            value = new GenericMessage(messageName, messageId);

            return true;
        }

        #endregion

        #region ICefMessageTransportable

        /// <summary>
        /// Converts process message to CefProcessMessage.
        /// </summary>
        public CefProcessMessage ToMessage()
        {
            var result = CefProcessMessage.Create(this.MessageName);

            result.Arguments.SetString(0, this.MessageId);

            return result;
        }

        #endregion

        /// <summary>
        /// Converts the type instance to the string.
        /// </summary>
        /// <returns>String representation.</returns>
        public override string ToString()
        {
            return $"MessageName: {this.MessageName}, MessageId: {this.MessageId}";
        }
    }

    /// <summary>
    /// Generic process message.
    /// </summary>
    public class GenericMessage<T>
    {
        /// <summary>
        /// Gets cef process message name 
        /// </summary>
        public string MessageName { get; }

        /// <summary>
        /// Gets message id
        /// </summary>
        public string MessageId { get; }

        /// <summary>
        /// Gets message content
        /// </summary>
        public T MessageContent { get; }

        #region GenericMessage

        /// <summary>
        /// Private so that instances are built only by Create or TryParseMessage.
        /// </summary>
        private GenericMessage(string messageName, string messageId, T messageContent)
        {
            this.MessageName = messageName;
            this.MessageId = messageId;
            this.MessageContent = messageContent;
        }

        /// <summary>
        /// Creates the message instance.
        /// </summary>
        public static GenericMessage<T1> Create<T1>(string messageName, string messageId, T1 content)
        {
            return new GenericMessage<T1>(messageName, messageId, content);
        }

        /// <summary>
        /// Tries parse message.
        /// </summary>
        /// <param name="message">Incoming message.</param>
        /// <param name="value">Message content.</param>
        /// <param name="messageName">Message name.</param>
        public static bool TryParseMessage<T1>(CefProcessMessage message, string messageName, out GenericMessage<T1> value)
        {
            if (message.Name != messageName)
            {
                value = null;
                return false;
            }

            // Slot 0 is the id and slot 1 holds the JSON-serialized content, matching ToMessage.
            string messageId = message.Arguments.GetString(0);

            try
            {
                // Parsing "null" or an empty string gives a default content value, and that still
                // counts as success.
                var messageContent = JsonConvert.DeserializeObject<T1>(message.Arguments.GetString(1));

                value = new GenericMessage<T1>(messageName, messageId, messageContent);
                return true;
            }
            catch
            {
                value = null;
                return false;
            }

        }

        #endregion

        #region ICefMessageTransportable

        /// <summary>
        /// Converts message to CefProcessMessage.
        /// </summary>
        public CefProcessMessage ToMessage()
        {
            var result = CefProcessMessage.Create(MessageName);

            result.Arguments.SetString(0, this.MessageId);

            // Uses the default serializer settings; the receiver must deserialize the content to
            // the same type.
            var messageContent = JsonConvert.SerializeObject(this.MessageContent);
            result.Arguments.SetString(1, messageContent);

            return result;
        }

        #endregion

        /// <summary>
        /// Converts the type instance to the string.
        /// </summary>
        /// <returns>String representation.</returns>
        public override string ToString()
        {
            return $"{nameof(MessageName)}: {this.MessageName}, {nameof(MessageId)}: {this.MessageId}, {nameof(MessageContent)}: {this.MessageContent}";
        }
    }

    /// <summary>
    /// Provides generic messages.
    /// </summary>
    public class GenericMessageProvider : IGenericMessageProvider<GenericMessage>
    {
        /// <summary>
        /// Gets MessageName.
        /// </summary>
        public string MessageName { get; }

        /// <summary>
        /// Creates a new instance of <see cref="GenericMessageProvider"/> class 
        /// initialized by provided message name.
        /// </summary>
        /// <param name="messageName">Message name.</param>
        public GenericMessageProvider(string messageName)
        {
            // The name is the only thing that tells messages apart, so each provider needs a
            // unique name.
            this.MessageName = messageName;
        }

        #region ICefProcessMessageProvider

        /// <summary>
        /// Creates message.
        /// </summary>
        public GenericMessage Create(string messageId)
        {
            return GenericMessage.Create(this.MessageName, messageId);
        }

        /// <summary>
        /// Tries parse message.
        /// </summary>
        /// <param name="message">Incoming message.</param>
        /// <param name="value">Message content.</param>
        public bool TryParseMessage(CefProcessMessage message, out GenericMessage value)
        {
            return GenericMessage.TryParseMessage(message, this.MessageName, out value);
        }

        #endregion
    }

    /// <summary>
    /// Provides generic messages.
    /// </summary>
    public class GenericMessageProvider<T> : IGenericMessageProvider<GenericMessage<T>>
    {
        /// <summary>
        /// Gets MessageName.
        /// </summary>
        public string MessageName { get; }

        /// <summary>
        /// Creates a new instance of <see cref="GenericMessageProvider"/> class 
        /// initialized by provided message name.
        /// </summary>
        /// <param name="messageName">Message name.</param>
        public GenericMessageProvider(string messageName)
        {
            this.MessageName = messageName;
        }

        #region ICefProcessMessageProvider

        /// <summary>
        /// Creates message.
        /// </summary>
        public GenericMessage<T> Create(string messageId, T content)
        {
            // T is passed to both type arguments, so the result is GenericMessage<T>.
            return GenericMessage<T>.Create(this.MessageName, messageId, content);
        }

        /// <summary>
        /// Tries parse message.
        /// </summary>
        /// <param name="message">Incoming message.</param>
        /// <param name="value">Message content.</param>
        public bool TryParseMessage(CefProcessMessage message, out GenericMessage<T> value)
        {
            return GenericMessage<T>.TryParseMessage(message, this.MessageName, out value);
        }

        #endregion
    }
}
