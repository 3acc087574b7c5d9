/*
 * Abstract root of the serializable log entries. Each entry carries an integer Id and a TimeSpan
 * Stamp, written with DataContract serialization, and subclasses add their own required data
 * members after these two.
 */
using System;
using System.Runtime.Serialization;

namespace GarlaTro.Core.Logging.Entries
{
    /// <summary>
    /// KnownType registers each listed type with the DataContract serializer, so an instance can be
    /// written and read back where the declared type is BaseLoggingEntry. A new entry type needs
    /// its own line here.
    /// </summary>
    [DataContract]
    [KnownType(typeof (CompleteProviderProxyLoggingEntry))]
    [KnownType(typeof (MetadataSourceDescription))]
    [KnownType(typeof (StartProviderLoggingEntry))]
    [KnownType(typeof (StartProviderProxyLoggingEntry))]
    [KnownType(typeof (CompleteProviderLoggingEntry))]
    [KnownType(typeof(ErrorProviderLoggingEntry))]
    [KnownType(typeof (ProviderToProxyLoggingEntry))]
    [KnownType(typeof (StartCallbackContextLoggingEntry))]
    [KnownType(typeof (CompleteCallbackContextLoggingEntry))]
    [KnownType(typeof(StartValueLoggingEntry))]
    [KnownType(typeof (CompleteValueLoggingEntry))]
    [KnownType(typeof (ErrorValueLoggingEntry))]
    [KnownType(typeof(StartPermissionLoggingEntry))]
    [KnownType(typeof(StartPermissionExpressionLoggingEntry))]
    [KnownType(typeof (CompletePermissionLoggingEntry))]
    [KnownType(typeof (CompleteObservablePermissionLoggingEntry))]
    [KnownType(typeof (StartObservablePermissionLoggingEntry))]
    [KnownType(typeof (StartObservablePermissionExpressionLoggingEntry))]
    [KnownType(typeof (CompletePermissionExpressionLoggingEntry))]
    [KnownType(typeof(CompleteObservablePermissionExpressionLoggingEntry))]
    public abstract class BaseLoggingEntry
    {
        /// <summary>
        /// These members are required, so deserialization fails if Id or Stamp is absent. The
        /// serializer fills these fields directly without running the constructor.
        /// </summary>
        [DataMember(Name = "Id", Order = 0, IsRequired = true)]
        private readonly int _id;

        [DataMember(Name = "Stamp", Order = 1, IsRequired = true)]
        private readonly TimeSpan _stamp;
                
        protected BaseLoggingEntry(int id, TimeSpan stamp)
        {
            _id = id;
            _stamp = stamp;
        }

        public int Id
        {
            get { return _id; }
        }

        public TimeSpan Stamp
        {
            get { return _stamp; }
        }
    }
}
