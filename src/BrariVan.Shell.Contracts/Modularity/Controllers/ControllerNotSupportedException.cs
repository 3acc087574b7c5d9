/*
 * Holds the full name of a controller type that the shell cannot use. Each public constructor
 * rejects a null type and stores its FullName. The serialization constructor and GetObjectData
 * read and write that name under one key, so it survives a round trip through SerializationInfo.
 */
using System;
using System.Runtime.Serialization;
using BrariVan.Common;

namespace BrariVan.Shell.Contracts.Modularity.Controllers
{
    [Serializable]
    public class ControllerNotSupportedException : Exception
    {
        /// <summary>
        /// Entry name for the controller name in SerializationInfo; GetObjectData and the
        /// serialization constructor must use the same string.
        /// </summary>
        private const string ControllerKey = "Controller";
        private readonly string _controllerName;

        public ControllerNotSupportedException(Type controllerType)
        {
            Guard
            .ArgumentIsNotNull(controllerType, (nameof(controllerType)));

            _controllerName = controllerType.FullName;
        }

        public ControllerNotSupportedException(Type controllerType, string message) : base(message)
        {
            Guard
            .ArgumentIsNotNull(controllerType, (nameof(controllerType)));
            _controllerName = controllerType.FullName;
        }

        public ControllerNotSupportedException(Type controllerType, string message, Exception innerException) : base(message, innerException)
        {
            Guard
            .ArgumentIsNotNull(controllerType, (nameof(controllerType)));
            _controllerName = controllerType.FullName;
        }

        protected ControllerNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Reads the value written by GetObjectData, and deserialization fails if that entry is
            // absent.
            _controllerName = info.GetString(ControllerKey);
        }

        public string ControllerName => _controllerName;

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(ControllerKey, _controllerName);
            base.GetObjectData(info, context);
        }
    }
}
