/*
 * Describes a typed conversion of stored state from TFrom to TTo, done by a factory that takes a
 * TFrom and returns a Task of TTo and is obtained through a prerequisite. The typed keys and
 * prerequisite are kept here next to their untyped copies in the base class. Metadata visitors are
 * forwarded to the prerequisite, and converter visitors get the three type arguments back.
 */
namespace GarlaTro.UI.Contracts.StateSerialization
{
    using System.Threading.Tasks;

    using BrariVan.Common;

    using GarlaTro.Contracts.Metadata;
    using GarlaTro.Contracts.Prerequisites;

    public sealed class StateDataConverterMetadata<TFrom, TTo, TPrerequisite> : BaseStateDataConverterMetadata
        where TPrerequisite : IFactory<TFrom, Task<TTo>>
    {
        #region Constructors and Destructors

        public StateDataConverterMetadata(
            StateKey<TFrom> originalKey,
            StateKey<TTo> targetKey,
            Prerequisite<TPrerequisite> rawConverterPrerequisite)
            : base(originalKey, targetKey, rawConverterPrerequisite)
        {
            // This null check runs after the base constructor has already stored the values. The
            // keys are structs and cannot be null, so only the prerequisite needs it.
            Guard.ArgumentIsNotNull(rawConverterPrerequisite, "rawConverterPrerequisite");

            _originalKey = originalKey;
            _targetKey = targetKey;
            _rawConverterPrerequisite = rawConverterPrerequisite;
        }

        #endregion

        #region Fields

        private readonly StateKey<TFrom> _originalKey;

        private readonly StateKey<TTo> _targetKey;

        private readonly Prerequisite<TPrerequisite> _rawConverterPrerequisite;

        #endregion

        #region Properties

        public StateKey<TFrom> OriginalKey
        {
            get
            {
                return this._originalKey;
            }
        }

        public StateKey<TTo> TargetKey
        {
            get
            {
                return this._targetKey;
            }
        }

        public Prerequisite<TPrerequisite> ConverterPrerequisite
        {
            get
            {
                return this._rawConverterPrerequisite;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Metadata visitors see only the converter prerequisite, not the keys.
        /// </summary>
        public override void Accept(IMetadataVisitor visitor)
        {
            this._rawConverterPrerequisite.Accept(visitor);
        }

        /// <summary>
        /// Calls the generic Visit with this type's own arguments, so the visitor regains TFrom,
        /// TTo and TPrerequisite from an object held as the base type.
        /// </summary>
        public override void Accept(IStateDataConverterMetadataVisitor visitor)
        {
            visitor.Visit<TFrom, TTo, TPrerequisite>(this);
        }

        #endregion
    }
}
