/*
 * String constants naming the basic and application-defined loading-stage event dispatchers.
 */
using System.Diagnostics.CodeAnalysis;

namespace BrariVan.Shell.Contracts
{
    [ExcludeFromCodeCoverage]
    public static class WellKnownLoadingStageEventDispatchers
    {
        public const string Basic = "Basic";
        public const string ApplicationDefined = "ApplicationDefined";
    }
}
