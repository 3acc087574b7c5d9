/*
 * Registers the core infrastructure services with the container: serializers, the system clock,
 * the file system, settings and value-converter providers, the memory-mapped file factory,
 * wait-handle and timeout task providers, and the clipboard manager. Each chained Handles call
 * binds one registration to another prerequisite key. A consumer asking for any of those keys
 * therefore reaches the same registration. Initialize only declares registrations and resolves
 * nothing.
 */
using BrariVan.Common;
using BrariVan.Infrastructure.Contracts;
using BrariVan.Scaffolding;
using GarlaTro.Application;
using GarlaTro.Application.Settings;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Infrastructure.Contracts;
using GarlaTro.Infrastructure.Contracts.MemoryMappedFiles;
using GarlaTro.Infrastructure.Contracts.Threading;
using GarlaTro.Infrastructure.Contracts.WaitHandles;
using GarlaTro.Infrastructure.MemoryMappedFiles;
using GarlaTro.Infrastructure.Serializers;
using GarlaTro.Infrastructure.Settings;
using GarlaTro.Infrastructure.Threading;
using GarlaTro.Infrastructure.WaitHandles;

namespace GarlaTro.Infrastructure.MetadataProviders
{
    internal sealed class InfrastructureMetadataProvider : BaseRegistrationMetadataProvider
    {
        protected override void Initialize()
        {
            // The three ISerializer singletons share one interface and are told apart only by
            // their keys. The JSON one also answers the default-serializer key, so changing the
            // default means moving that Handles call.
            RegisterSingleton<ISerializer>(() => new JsonSerializer()).Handles(WellKnownInfrastructurePrerequisites.DefaultSerializer).Handles(WellKnownInfrastructurePrerequisites.JsonSerializer);
            RegisterSingleton<ISerializer>(() => new XMLSerializer()).Handles(WellKnownInfrastructurePrerequisites.XmlSerializer);
            RegisterSingleton<ISerializer>(() => new DataContractXmlSerializer()).Handles(WellKnownInfrastructurePrerequisites.DataContractXmlSerializer);
            // The lambda returns the shared DateTimeExtensions.SystemClock rather than
            // constructing a clock.
            RegisterSingleton(() => DateTimeExtensions.SystemClock);
            RegisterSingleton(() => new FileSystem()).Handles<IFileSystem>().Handles(WellKnownInfrastructurePrerequisites.FileSystem);
            // One ValueConverterProvider registration answers the bool, integer and string
            // converter keys.
            RegisterProvider(() => new ValueConverterProvider())
                .Handles(ProviderSettingsPrerequisite.BoolValueConverterProviderKey)
                .Handles(ProviderSettingsPrerequisite.IntegerValueConverterProviderKey)
                .Handles(ProviderSettingsPrerequisite.StringValueConverterProviderKey);
            RegisterProvider(() => new HasStringToBoolConverterProvider()).Handles(ProviderSettingsPrerequisite.NotEmptyValueToBoolConverterProviderKey);
            // Command-line settings back the settings permission key and both settings
            // prerequisite keys.
            RegisterProvider<CommandLineSettingsProvider>()
                .Handles(SettingsPermission.ProviderKey)
                .Handles(ProviderSettingsPrerequisite.ProviderKey)
                .Handles(ProviderSettingsPrerequisite.ValueProviderKey);
            RegisterProvider<SettingPresentPermissionProvider>().Handles(SettingPresentPermission.ProviderKey);
            RegisterSingleton<IMemoryMappedFileFactory, MemoryMappedFileFactory>();
            RegisterProvider<MutextWaitHandleProvider>().Handles(MutexPrerequisite.ProviderKey);
            // The timeout provider also serves the well-known delay task factory key.
            RegisterProvider<TimeoutTaskFactoryProvider>().Handles(TimeoutTaskFactoryPrerequisite.ProviderKey).Handles(WellKnownInfrastructurePrerequisites.DelayTaskFactory);

            RegisterSingleton<IClipboardManager, ClipboardManager>();
        }
    }
}
