namespace GarlaTro.Contracts.Metadata
{
    /// <summary>
    /// Required prerequisite options
    /// </summary>
    public enum RequiredPrerequisiteOptions
    {
        /// <summary>
        /// The instance is pull model.
        /// </summary>
        PullModel,

        /// <summary>
        /// The instance uses push model.
        /// </summary>
        PushModel
    }
}
