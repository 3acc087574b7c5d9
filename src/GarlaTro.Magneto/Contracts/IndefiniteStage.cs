namespace GarlaTro.Magneto.Contracts
{
    /// <summary>
    /// Stage which lasts for unknown time
    /// </summary>
    public sealed class IndefiniteStage : IIndefiniteStage
    {
        #region Construction

        /// <summary>Initializes a new instance of the <see cref="IndefiniteStage"/> class.</summary>
        /// <param name="message">Message which is somehow related with the stage</param>
        public IndefiniteStage(string message)
        {
            // Stored without a check; a null message formats as empty in ToString.
            this.Message = message;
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
                // Fixed to Indefinite; the splash screen chooses its open-ended spinner from this
                // value.
                return StageType.Indefinite;
            }
        }

        #endregion

        #region Instance methods

        /// <inheritdoc/>
        /// <exclude />
        public void AcceptVisitor(IStageVisitor visitor)
        {
            // Double dispatch selects the visitor overload for IndefiniteStage.
            visitor.Visit(this);
        }

        /// <inheritdoc/>
        /// <exclude />
        public override string ToString()
        {
            return string.Format("Indefinite stage with message '{0}'", this.Message);
        }

        #endregion
    }
}
