/*
 * Carries the untyped description of one state conversion: the key of the stored state to read,
 * the key of the state to produce, and the prerequisite that supplies the converter. Code that
 * does not know the data types reads these through the base properties. Accept hands the object to
 * a visitor that recovers the typed form.
 */
namespace GarlaTro.UI.Contracts.StateSerialization
{
    using GarlaTro.Contracts.Metadata;
    using GarlaTro.Contracts.Prerequisites;

    public abstract class BaseStateDataConverterMetadata : BaseMetadata
    {
        #region Constructors and Destructors

        /// <summary>
        /// The constructor is internal, so only types in this assembly can derive from this class.
        /// The generic StateDataConverterMetadata passes in its typed keys and prerequisite in
        /// their untyped forms, and no argument is checked here.
        /// </summary>
        internal BaseStateDataConverterMetadata(
            StateKey originalStateKey,
            StateKey targetStateKey,
            BasePrerequisite rawConverterPrerequisite)
        {
            this._originalStateKey = originalStateKey;
            this._targetStateKey = targetStateKey;
            this._rawConverterPrerequisite = rawConverterPrerequisite;
        }

        #endregion

        #region Fields

        private readonly StateKey _originalStateKey;

        private readonly StateKey _targetStateKey;

        private readonly BasePrerequisite _rawConverterPrerequisite;

        #endregion

        #region Properties

        public StateKey OriginalStateKey
        {
            get
            {
                return this._originalStateKey;
            }
        }

        public StateKey TargetStateKey
        {
            get
            {
                return this._targetStateKey;
            }
        }

        public BasePrerequisite RawConverterPrerequisite
        {
            get
            {
                return this._rawConverterPrerequisite;
            }
        }
        #endregion
        
        #region Public Methods and Operators

        /// <summary>
        /// Double dispatch: a derived type calls back the visitor overload that matches its own
        /// type arguments.
        /// </summary>
        public abstract void Accept(IStateDataConverterMetadataVisitor visitor);

        #endregion
    }
}
