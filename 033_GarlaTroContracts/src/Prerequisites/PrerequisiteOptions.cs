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
        MultipleByOr = 0x2 | 0x1
    }
}
