/*
 * Implements IActionTimeoutAttribute with fixed results: TimeoutMs is 0, Name and Description are
 * null, Accept ignores its visitor and Equals is false.
 */
namespace BrariVan.Synapse.Model.ContractClasses
{
    using BrariVan.Synapse.Model.Attributes;
    using BrariVan.Synapse.Model.Visitors;
    using System;
    using System.Diagnostics.CodeAnalysis;
    [ExcludeFromCodeCoverage]
    internal abstract class BaseActionTimeoutAttributeContract : IActionTimeoutAttribute
    {
        /// <summary>
        /// default(int) makes the timeout 0 milliseconds for every instance, and no other value can
        /// come back.
        /// </summary>
        int IActionTimeoutAttribute.TimeoutMs
        {
            get
            {
                return default(int);
            }
        }

        string IAttribute.Name
        {
            get
            {
                return null;
            }
        }

        string IAttribute.Description
        {
            get
            {
                return null;
            }
        }

        void IAttribute.Accept(IAttributeVisitor visitor)
        {
        }

        bool IEquatable<IAttribute>.Equals(IAttribute other)
        {
            return default(bool);
        }
    }
}
