using System;
using BrariVan.Common;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary> Represents the syncronous prerequisite provider. </summary>
    /// <typeparam name="TPrerequisite"> Type of the prerequisite. </typeparam>
    public sealed class SyncPrerequisiteProvider<TPrerequisite> : ISyncPrerequisiteProvider<TPrerequisite>
    {
        /// <summary>
        /// Every constructor is normalised to this delegate so GetValue has a single path.
        /// </summary>
        private readonly Func<IPrerequisite, TPrerequisite> _prerequisiteFunc;

        /// <summary> Initializes a new instance of the SyncPrerequisiteProvider{TPrerequisite} class. </summary>
        /// <param name="prerequisite">
        /// The prerequisite.
        /// </param>
        public SyncPrerequisiteProvider(TPrerequisite prerequisite)
        {
            // A null value is allowed here and is returned as is on every call.
            _prerequisiteFunc = _ => prerequisite;
        }

        /// <summary> Initializes a new instance of the SyncPrerequisiteProvider{TPrerequisite} class. </summary>
        /// <param name="prerequisiteFunc">
        /// The prerequisite function.
        /// </param>
        /// <exception cref="ArgumentException"> Thrown when one or more required arguments are null. </exception>
        public SyncPrerequisiteProvider(Func<TPrerequisite> prerequisiteFunc)
        {
            Guard.ArgumentIsNotNull(prerequisiteFunc, nameof(prerequisiteFunc));

            // The function runs again on every call; nothing is cached.
            _prerequisiteFunc = _ => prerequisiteFunc();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncPrerequisiteProvider{TPrerequisite}"/> class.
        /// </summary>
        /// <param name="prerequisiteFunc">The prerequisite function.</param>
        /// <exception cref="System.ArgumentException">
        /// Thrown when one or more required arguments are null.
        /// </exception>
        public SyncPrerequisiteProvider(Func<IPrerequisite, TPrerequisite> prerequisiteFunc)
        {
            Guard.ArgumentIsNotNull(prerequisiteFunc, nameof(prerequisiteFunc));

            _prerequisiteFunc = prerequisiteFunc;
        }

        #region ISyncPrerequisiteProvider<TPrerequisite> Members

        /// <summary> Gets the prerequisite. </summary>
        /// <param name="prerequisite">
        /// The prerequisite.
        /// </param>
        /// <returns> The prerequisite value. </returns>
        /// <exception cref="ArgumentException"> Thrown when one or more required arguments are null. </exception>
        public TPrerequisite GetValue(IPrerequisite prerequisite)
        {
            // The prerequisite is required even when the stored delegate ignores it.
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

            // Exceptions from the delegate reach the caller unchanged.
            return _prerequisiteFunc(prerequisite);
        }

        #endregion
    }
}
