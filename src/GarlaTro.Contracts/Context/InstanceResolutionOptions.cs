using System;

namespace GarlaTro.Contracts.Context
{
    /// <summary>
    /// Defines the instance resolution options for a pre-requisite, which provides
    /// an instance as its value.
    /// </summary>
    [Flags]
    public enum InstanceResolutionOptions
    {
        /// <summary>
        /// No specific resolution options. Instance lifetime is defined by the instance
        /// context.
        /// </summary>
        Default = 0,

        /// <summary>
        /// The instance is resolved per resolve request.
        /// </summary>
        PerResolveInstance = 1,

        /// <summary>
        /// The instance is resolved per a new instance context scope.
        /// </summary>
        NewResolutionScope = 2
    }
}
