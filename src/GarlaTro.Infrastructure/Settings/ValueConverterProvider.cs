/*
 * Converts a raw string, carried as the prerequisite key, to bool, int or string. It does this
 * through three explicit interface implementations, so callers choose the target type by the
 * interface they call through. Parse failures throw InvalidCastException that quotes the text.
 */
namespace GarlaTro.Infrastructure.Settings
{
    using GarlaTro.Contracts.Prerequisites;

    using System;
    using System.Diagnostics.CodeAnalysis;

    [SuppressMessage( "Microsoft.Design", "CA1063:ImplementIDisposableCorrectly" )]
    [SuppressMessage( "Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable" )]
    [SuppressMessage( "Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling" )]
    internal sealed class ValueConverterProvider : ISyncKeyedPrerequisiteProvider< string, bool >, ISyncKeyedPrerequisiteProvider< string, int >, ISyncKeyedPrerequisiteProvider< string, string >
    {
        bool ISyncKeyedPrerequisiteProvider< string, bool >.GetValue( IKeyedPrerequisite< string > prerequisite )
        {
            bool result;
            // bool.TryParse accepts "true" or "false" in any case, ignoring surrounding
            // whitespace; "1" or "yes" throw.
            if ( !bool.TryParse( prerequisite.Key, out result ) )
            {
                throw new InvalidCastException( string.Format( "Cannot convert '{0}' to Boolean", prerequisite.Key ) );
            }

            return result;
        }

        int ISyncKeyedPrerequisiteProvider< string, int >.GetValue( IKeyedPrerequisite< string > prerequisite )
        {
            int result;
            // Parses with the current culture's integer rules: "12" gives 12, while "12.5" or a
            // number outside the Int32 range throws.
            if ( !int.TryParse( prerequisite.Key, out result ) )
            {
                throw new InvalidCastException( string.Format( "Cannot convert '{0}' to Int32", prerequisite.Key ) );
            }

            return result;
        }

        string ISyncKeyedPrerequisiteProvider< string, string >.GetValue( IKeyedPrerequisite< string > prerequisite )
        {
            // Passes the text through unchanged, null included.
            return prerequisite.Key;
        }
    }
}
