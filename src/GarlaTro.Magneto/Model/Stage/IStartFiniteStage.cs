namespace GarlaTro.Magneto.Model.Stage
{
    /// <summary>
    /// Describes target of <see cref="IFiniteStage"/>.
    /// </summary>
    interface IStartFiniteStage
    {
        /// <summary>
        /// Target value in regard of <see cref="TargetUnits"/>
        /// </summary>
        float Target { get; }

        /// <summary>
        /// Target units.
        /// </summary>
        string TargetUnits { get; }
    }
}
