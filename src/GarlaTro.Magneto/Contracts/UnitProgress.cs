namespace GarlaTro.Magneto.Contracts
{
    /// <summary>
    /// Helper type for representing progress
    /// </summary>
    public sealed class UnitProgress : IUnitProgress
    {
        /// <summary>Empty progress constant</summary>
        public static readonly IUnitProgress EmptyProgress = new UnitProgress(0, 0, "N/A");
        #region Construction

        /// <summary>Initializes a new instance of the <see cref="UnitProgress" /> class.</summary>
        /// <param name="value">Current value</param>
        /// <param name="percentage">Percentage</param>
        /// <param name="units">Units</param>
        public UnitProgress(float value, float percentage, string units)
        {
            // Values are stored as given, with no range check on the percentage.
            this.Value = value;
            this.Percentage = percentage;
            this.Units = units;
        }

        #endregion

        #region Properties

        /// <inheritdoc/>
        /// <exclude />
        public float Value { get; private set; }

        /// <inheritdoc/>
        /// <exclude />
        public float Percentage { get; private set; }

        /// <inheritdoc/>
        /// <exclude />
        public string Units { get; private set; }

        #endregion

        #region Instance methods

        /// <inheritdoc/>
        /// <exclude />
        public override string ToString()
        {
            // Float ToString uses the current culture, so 0.5 prints as "0,5" where the comma is
            // the decimal separator.
            return string.Format("Value: {0}, Percentage: {1}, Units: {2}", this.Value.ToString(), this.Percentage.ToString(), this.Units);
        }

        #endregion
    }
}
