/*
 * Base for context providers that wrap, in a PermissionMetadataContext, a permission combining the
 * MOCK environment with a named boolean setting.
 */
using GarlaTro.Application.Contracts;
using GarlaTro.Application.Settings;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Context;

namespace GarlaTro.Application.MetadataProviders
{
    public abstract class BaseMockPermissionContextProvider : IMetadataContextProvider
    {
        private readonly string _parameterName;
        private readonly bool _isMock;

        protected BaseMockPermissionContextProvider(string parameterName, bool isMock)
        {
            _parameterName = parameterName;
            _isMock = isMock;
        }

        public BaseMetadataContext GetMetadataContext()
        {
            // Combines, with the prerequisite & and | operators, the MOCK environment ANDed with
            // the setting keyed to true, ORed with the setting keyed to false.
            var parameter = (WellKnownApplicationPrerequisites.MockEnvironmentPermission & new SettingsPermission(new BooleanSettingsKey(_parameterName, true))) | new SettingsPermission(new BooleanSettingsKey(_parameterName, false));
            // When isMock is false, the combined permission is negated with !, so providers built
            // with opposite flags cover opposite cases.
            parameter = _isMock ? parameter : !parameter;
            return new PermissionMetadataContext(parameter);
        }
    }
}
