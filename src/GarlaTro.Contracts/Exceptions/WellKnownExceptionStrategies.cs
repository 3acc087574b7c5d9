using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Contracts.Exceptions
{
    /// <summary>
    /// Defines the well known exception strategies.
    /// </summary>
    public static class WellKnownExceptionStrategies
    {
        /// <summary>
        /// Represents the "Unhandled" policy which logs unhandled exceptions from the automation and rethrows them
        /// with additional information.
        /// </summary>
        public static readonly Prerequisite<IExceptionHandlingStrategy> Unhandled = new KeyedPrerequisite<string, IExceptionHandlingStrategy>("UnhandledPolicy");

        /// <summary>
        /// Represents the "LogRethrow" policy which catches a business logic exception, logs and rethrows it.
        /// </summary>
        public static readonly Prerequisite<IExceptionHandlingStrategy> LogRethrow = new KeyedPrerequisite<string, IExceptionHandlingStrategy>("BusinessLogicPolicy");

        /// <summary>
        /// Represents the "Suppressed" policy which suppresses all the exceptions.
        /// </summary>
        public static readonly Prerequisite<IExceptionHandlingStrategy> Suppressed = new KeyedPrerequisite<string, IExceptionHandlingStrategy>("SuppressedPolicy");
    }
}
