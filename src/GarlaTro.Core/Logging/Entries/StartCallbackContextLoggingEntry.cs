/*
 * Log entry that opens a callback-context evaluation. It holds the enclosing scope id, the
 * permission name and the prerequisite names, each checked for null and snapshotted on
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using BrariVan.Common;

namespace GarlaTro.Core.Logging.Entries
{
    [DataContract(Name = "StartCallbackContext", Namespace = "GarlaTro")]
    public sealed class StartCallbackContextLoggingEntry : BaseLoggingEntry
    {
        /// <summary>
        /// ScopeId is serialized but has no public property, so only the written log carries it.
        /// </summary>
        [DataMember(Name = "ScopeId", Order = 0, IsRequired = true)] 
        private readonly int _scopeId;
        
        [DataMember(Name = "Permission", Order = 1, IsRequired = true)] 
        private readonly string _permission;
        
        [DataMember(Name = "Prerequisites", Order = 2, IsRequired = true)] 
        private readonly string[] _prerequisites;

        public StartCallbackContextLoggingEntry(int id, TimeSpan stamp, int scopeId, string permission, IEnumerable<string> prerequisites)
            : base(id, stamp)
        {
            Guard.ArgumentIsNotNull(permission, "permission");
            Guard.ArgumentIsNotNull(prerequisites, "prerequisites");

            _scopeId = scopeId;
            _permission = permission;
            // Copied to an array so the entry stays fixed if the caller's sequence changes; an
            // empty sequence gives an empty array.
            _prerequisites = prerequisites.ToArray();
        }

        /// <summary>
        /// Name returns the permission string; there is no separate name field.
        /// </summary>
        public string Name
        {
            get { return _permission; }
        }
        
        public IEnumerable<string> Prerequisites
        {
            get { return _prerequisites; }
        }
    }
}
