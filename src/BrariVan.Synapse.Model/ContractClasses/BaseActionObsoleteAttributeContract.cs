/*
 * Implements IActionObsoleteAttribute so that Message, Name and Description return null, Equals
 * returns false and Accept does nothing, which means a visitor passed in is never called back.
 */
namespace BrariVan.Synapse.Model.ContractClasses
{
    using BrariVan.Synapse.Model.Attributes;
    using BrariVan.Synapse.Model.Visitors;
    using System;
    using System.Diagnostics.CodeAnalysis;
    [ExcludeFromCodeCoverage]
    internal abstract class BaseActionObsoleteAttributeContract : IActionObsoleteAttribute
    {
        string IActionObsoleteAttribute.Message
        {
            get
            {
                return null;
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

        /// <summary>
        /// Equality is false for every argument, including the same instance, because default(bool)
        /// is false.
        /// </summary>
        bool IEquatable<IAttribute>.Equals(IAttribute other)
        {
            return default(bool);
        }
    }
}
