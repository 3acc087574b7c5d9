/*
 * Supplies a permission context built from the mock-environment permission and settings keys.
 * Because & binds more tightly than |, it is the mock-environment permission combined with the
 * first "validator" key, or either of the other two settings permissions.
 */
using GarlaTro.Application.Settings;
using GarlaTro.Contracts.Context;

namespace GarlaTro.Tools;

using Application.Contracts;
using Contracts;
using Contracts.Prerequisites;


internal class ValidatorPermissionContextProvider : IMetadataContextProvider
{
    public BaseMetadataContext GetMetadataContext()
        =>
            new PermissionMetadataContext(
                WellKnownApplicationPrerequisites.MockEnvironmentPermission
                & new SettingsPermission(new BooleanSettingsKey("validator", true))
                | new SettingsPermission(new BooleanSettingsKey("validator", default))
                | new SettingsPermission(new BooleanSettingsKey("wadk.validator", default)));
}
