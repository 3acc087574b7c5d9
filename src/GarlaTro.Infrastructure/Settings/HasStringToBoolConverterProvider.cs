/*
 * Converts a string key to bool by presence alone: any non-empty string, "false" included, gives
 * true, and null or empty gives false. The prerequisite itself must not be null.
 */
namespace GarlaTro.Infrastructure.Settings
{
    using GarlaTro.Contracts.Prerequisites;

    using BrariVan.Common;

    using System.Diagnostics.CodeAnalysis;

    [SuppressMessage( "Microsoft.Design", "CA1063:ImplementIDisposableCorrectly" )]
    [SuppressMessage( "Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable" )]
    internal sealed class HasStringToBoolConverterProvider : ISyncKeyedPrerequisiteProvider< string, bool >
    {
        public bool GetValue( IKeyedPrerequisite< string > prerequisite )
        {
            Guard.ArgumentIsNotNull( prerequisite, "prerequisite" );
            return !string.IsNullOrEmpty( prerequisite.Key );
        }
    }
}
