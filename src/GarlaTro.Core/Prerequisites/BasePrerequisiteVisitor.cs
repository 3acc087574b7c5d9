using System;
using GarlaTro.Contracts.Prerequisites;
using BrariVan.Common;

namespace GarlaTro.Core.Prerequisites
{
    /// <summary>
    /// Provides a base implementation of the <see cref="IPrerequisiteVisitor"/> interface.
    /// </summary>
    public abstract class BasePrerequisiteVisitor : IPrerequisiteVisitor
    {
        #region IPrerequisiteVisitor Members

        /// <summary>Handles a <see cref="T:GarlaTro.Contracts.Prerequisites.Prerequisite`1" />.</summary>
        /// <returns>true to continue visiting the node.</returns>
        /// <param name="prerequisite">The visited node.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="prerequisite" /> is null.</exception>
        public virtual Boolean VisitEnter<TPrerequisite>(Prerequisite<TPrerequisite> prerequisite)
        {
            // Every base hook only rejects null and returns true, so an override that does not
            // call the base skips that null check.
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");
            // Returning true lets the traversal continue into the node by default.
            return true;
        }

        /// <summary>Handles a <see cref="T:GarlaTro.Contracts.Prerequisites.KeyedPrerequisite`2" />.</summary>
        /// <returns>true to continue visiting the node.</returns>
        /// <param name="prerequisite">The visited node.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="prerequisite" /> is null.</exception>
        public virtual Boolean VisitEnter<TKey, TPrerequisite>(
            KeyedPrerequisite<TKey, TPrerequisite> prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");
            return true;
        }

        /// <summary>Handles a <see cref="T:GarlaTro.Contracts.Prerequisites.Permission`1" />.</summary>
        /// <returns>true to continue visiting the node.</returns>
        /// <param name="prerequisite">The visited node.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="prerequisite" /> is null.</exception>
        public virtual Boolean VisitEnter<TKey>(Permission<TKey> prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");
            return true;
        }

        /// <summary>Handles a <see cref="T:GarlaTro.Contracts.Prerequisites.ObservablePermission`1" />.</summary>
        /// <returns>true to continue visiting the node.</returns>
        /// <param name="prerequisite">The visited node.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="prerequisite" /> is null.</exception>
        public virtual Boolean VisitEnter<TKey>(ObservablePermission<TKey> prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");
            return true;
        }

        /// <summary>Handles a <see cref="T:GarlaTro.Contracts.Prerequisites.Prerequisite`1" />.</summary>
        /// <param name="prerequisite">The visited <see cref="T:GarlaTro.Contracts.Prerequisites.Prerequisite`1" />.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="prerequisite" /> is null.</exception>
        public virtual void VisitLeave<TPrerequisite>(Prerequisite<TPrerequisite> prerequisite)
        {
            // Leave hooks also validate, so overrides keep the same null contract when they call
            // the base.
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");
        }

        /// <summary>Handles a <see cref="T:GarlaTro.Contracts.Prerequisites.KeyedPrerequisite`2" />.</summary>
        /// <param name="prerequisite">The visited <see cref="T:GarlaTro.Contracts.Prerequisites.KeyedPrerequisite`2" />.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="prerequisite" /> is null.</exception>
        public virtual void VisitLeave<TKey, TPrerequisite>(KeyedPrerequisite<TKey, TPrerequisite> prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");
        }

        /// <summary>Handles a <see cref="T:GarlaTro.Contracts.Prerequisites.Permission`1" />.</summary>
        /// <param name="prerequisite">The visited <see cref="T:GarlaTro.Contracts.Prerequisites.Permission`1" />.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="prerequisite" /> is null.</exception>
        public virtual void VisitLeave<TKey>(Permission<TKey> prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");
        }

        /// <summary>Handles a <see cref="T:GarlaTro.Contracts.Prerequisites.ObservablePermission`1" />.</summary>
        /// <param name="prerequisite">The visited <see cref="T:GarlaTro.Contracts.Prerequisites.ObservablePermission`1" />.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="prerequisite" /> is null.</exception>
        public virtual void VisitLeave<TKey>(ObservablePermission<TKey> prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");
        }

        #endregion
    }
}
