/*
 * Shared context key for the prerequisite repository; the string is its label.
 */
using GarlaTro.Contracts.InstanceContexts;

namespace GarlaTro.Contracts
{
    public static class WellKnownCoreContexts
    {
        public static readonly InstanceContextKey Container = new ("Prerequisite repository context");
    }
}
