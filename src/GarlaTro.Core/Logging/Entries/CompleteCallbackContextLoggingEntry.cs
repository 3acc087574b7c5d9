/*
 * Log entry that closes a callback-context evaluation, recording three independent flags: whether
 * it succeeded, whether it was permitted and whether it was faulted.
 */
using System;
using System.Runtime.Serialization;

namespace GarlaTro.Core.Logging.Entries
{
    /// <summary>
    /// Serialized under the contract name CompleteCallbackContext in the GarlaTro namespace.
    /// Renaming the class leaves the stored name unchanged, but changing Name changes it.
    /// </summary>
    [DataContract(Name = "CompleteCallbackContext", Namespace = "GarlaTro")]
    public sealed class CompleteCallbackContextLoggingEntry : BaseLoggingEntry
    {
        /// <summary>
        /// Orders 0 to 2 place these after the base Id and Stamp, because base members are written
        /// first.
        /// </summary>
        [DataMember(Name = nameof(IsSucceeded), Order = 0, IsRequired = true)]
        private readonly bool _isSucceeded;

        [DataMember(Name = nameof(IsPermitted), Order = 1, IsRequired = true)]
        private readonly bool _isPermitted;

        [DataMember(Name = nameof(IsFaulted), Order = 2, IsRequired = true)]
        private readonly bool _isFaulted;

        public CompleteCallbackContextLoggingEntry(int id, TimeSpan stamp, bool isSucceeded, bool isPermitted, bool isFaulted)
            : base(id, stamp)
        {
            _isSucceeded = isSucceeded;
            _isPermitted = isPermitted;
            _isFaulted = isFaulted;
        }
        
        public bool IsSucceeded
        {
            get { return _isSucceeded; }
        }
        
        public bool IsPermitted
        {
            get { return _isPermitted; }
        }
        
        public bool IsFaulted
        {
            get { return _isFaulted; }
        }
    }
}
