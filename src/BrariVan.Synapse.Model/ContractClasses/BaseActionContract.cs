/*
 * Gives IAction a class whose every member answers with a fixed empty value: the input and output
 * message references, the attribute list, the name and the description are null, Accept does
 * nothing and Equals is false. All of these members are explicit interface implementations, so
 * they are reachable only through IAction or IStrongEntity. The class is abstract, so only a
 * derived type can be instantiated.
 */
namespace BrariVan.Synapse.Model.ContractClasses
{
    using BrariVan.Synapse.Model.Attributes;
    using BrariVan.Synapse.Model.Entities;
    using BrariVan.Synapse.Model.References;
    using BrariVan.Synapse.Model.Visitors;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    [ExcludeFromCodeCoverage]
    internal abstract class BaseActionContract : IAction
    {
        IMessageReference IAction.InputMessage
        {
            get
            {
                return null;
            }
        }

        IMessageReference IAction.OutputMessage
        {
            get
            {
                return null;
            }
        }

        IEnumerable<IActionAttribute> IAction.Attributes
        {
            get
            {
                return null;
            }
        }

        INameReference IStrongEntity.Name
        {
            get
            {
                return null;
            }
        }

        string IStrongEntity.Description
        {
            get
            {
                return null;
            }
        }

        void IStrongEntity.Accept(IEntityVisitor visitor)
        {
        }

        bool IEquatable<IAction>.Equals(IAction other)
        {
            return default(bool);
        }
    }
}
