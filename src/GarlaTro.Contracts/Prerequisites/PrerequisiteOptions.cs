namespace GarlaTro.Contracts.Prerequisites
{
    using System;

    /// <summary>
    /// Defines prerequisite options
    /// </summary>
    [Flags]
    public enum PrerequisiteOptions
    {
        /// <summary>
        /// No options
        /// </summary>
        None = 0x0,

        /// <summary>
        /// The prerequisite may occur more then once.
        /// </summary>
        Multiple = 0x1,

        /// <summary>
        /// The prerequisite may occur more then once and it is valid if any instance is in the current state.
        /// </summary>
        MultipleByOr = 0x2 | 0x1,

        /// <summary>
        /// The prerequisite is used once; the flag takes no part in comparing prerequisites.
        /// </summary>
        UseOnce = 0x4,

        /// <summary>
        /// The prerequisite may be read where access is restricted.
        /// </summary>
        AllowRestrictedAccess = 0x8,

        /// <summary>
        /// A missing provider shows as an exception when the value is read, not as a metadata
        /// error.
        /// </summary>
        ExceptionWhenMissing = 0x10,

        /// <summary>
        /// The value may be handed to other repositories (the Synapse sandbox reads it there).
        /// </summary>
        Shareable = 0x20,

        /// <summary>
        /// The value may have no provider: the connection to it is optional.
        /// </summary>
        OptionalConnection = 0x40
    }
}
