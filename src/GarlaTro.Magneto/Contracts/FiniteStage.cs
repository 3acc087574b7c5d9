namespace GarlaTro.Magneto.Contracts
{
    /// <summary>
    /// Finite stage. This stage has known progress units.
    /// </summary>
    public sealed class FiniteStage : IFiniteStage
    {
        #region Construction

        /// <summary>Initializes a new instance of the <see cref="FiniteStage"/> class.</summary>
        /// <param name="message">Message which is somehow related with this stage</param>
        /// <param name="progressUnits">Progress units. Cannot be empty.</param>
        public FiniteStage(string message, IUnitProgress progressUnits)
        {
            // Neither argument is checked before being stored.
            this.Message = message;
            this.ProgressUnits = progressUnits;
        }

        #endregion

        #region Properties

        /// <inheritdoc/>
        /// <exclude />
        public string Message { get; private set; }

        /// <inheritdoc/>
        /// <exclude />
        public StageType Type
        {
            get
            {
                // Fixed to Finite; the splash screen chooses its measured progress animation from
                // this value.
                return StageType.Finite;
            }
        }

        /// <inheritdoc/>
        /// <exclude />
        public IUnitProgress ProgressUnits { get; private set; }

        #endregion

        #region Instance methods

        /// <inheritdoc/>
        /// <exclude />
        public void AcceptVisitor(IStageVisitor visitor)
        {
            // Double dispatch selects the visitor overload for FiniteStage.
            visitor.Visit(this);
        }

        /// <inheritdoc/>
        /// <exclude />
        public override string ToString()
        {
            // A null message or null progress formats as an empty string.
            return string.Format("Finite stage with message '{0}' and units {1}", this.Message, this.ProgressUnits);
        }

        #endregion
    }
}
