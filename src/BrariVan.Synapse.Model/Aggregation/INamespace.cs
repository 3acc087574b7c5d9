using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.Entities;
using System;
using System.Collections.Generic;

namespace BrariVan.Synapse.Model.Aggregation
{
    /// <summary>
    /// Basic namespace information
    /// </summary>
    public interface INamespace : IEquatable<INamespace>
    {
        /// <summary>
        /// Namespace name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Namespace description
        /// </summary>
        string Description { get; }

        #region Entities

        /// <summary>
        /// List of namespace declared actions
        /// </summary>
        IEnumerable<IAction> Actions { get; }

        /// <summary>
        /// List of namespace declared messages
        /// </summary>
        IEnumerable<IMessage> Messages { get; }

        /// <summary>
        /// List of namespace declared enumerations
        /// </summary>
        IEnumerable<IEnumeration> Enumerations { get; }

        #endregion //Entities

        /// <summary>
        /// List of namespace declared attributes
        /// </summary>
        IEnumerable<INamespaceAttribute> Attributes { get; }
    }
}
