/*
 * Holds a settings value with a flag telling whether it came from a default rather than an
 * explicit source. Both are set only in the constructor. ObjectValue exposes the same value boxed,
 * for callers that don't know T.
 */
namespace GarlaTro.Infrastructure.Settings
{
    using GarlaTro.Application.Settings;

    using System.Diagnostics.CodeAnalysis;

    [SuppressMessage( "Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling" )]
    [SuppressMessage( "Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses" )]
    internal sealed class Settings< T > : ISettings< T >
    {
        public Settings( T value, bool isDefault )
        {
            this.Value = value;
            this.IsDefaultValue = isDefault;
        }

        public T Value { get; private set; }
        
        public bool IsDefaultValue { get; private set; }

        public object ObjectValue { get { return this.Value; } }
    }
}
