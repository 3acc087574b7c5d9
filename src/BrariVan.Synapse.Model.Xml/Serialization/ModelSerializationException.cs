/*
 * Exception that BaseSerializer throws when its schema cannot be loaded. It offers the four usual
 * exception constructors.
 */
namespace BrariVan.Synapse.Model.Xml.Serialization
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class ModelSerializationException : Exception
    {
        #region Constructors and Destructors

        public ModelSerializationException()
        {
        }

        public ModelSerializationException(string message)
            : base(message)
        {
        }

        public ModelSerializationException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Lets a marked-[Serializable] instance be rebuilt from serialized data through the base
        /// Exception constructor.
        /// </summary>
        protected ModelSerializationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
