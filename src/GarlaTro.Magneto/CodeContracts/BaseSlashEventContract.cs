/*
 * Abstract placeholder implementation of ISplashEvent whose Session is always null and whose
 * Accept ignores the visitor, so it never dispatches to any Visit overload.
 */
namespace GarlaTro.Magneto.CodeContracts
{
    using System.Diagnostics.CodeAnalysis;

    using Contracts;

    /// <summary>
    /// Base type for <see cref="ISplashEvent"/> contracts
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal abstract class BaseSlashEventContract : ISplashEvent
    {
        public ISplashSession Session
        {
            get
            {
                return null;
            }
        }

        public void Accept(ISplashEventVisitor visitor)
        {
        }
    }
}
