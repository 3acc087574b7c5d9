/*
 * Turns a saved remote view model state into a mission control component layout, wrapped in a task
 * through ThreadingExtensions.FromValue. The entry point descriptor is built from the remote app
 * instance id and window correlation id. The ambassador layout maps the content key, view id and
 * factory key across.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.Contracts.Layout;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Metadata;

internal sealed class RemoteTabHostContentInformationExtractor : IFactory<RemoteViewModelState, Task<MissionControlComponentLayout>>
{
    /// <summary>
    /// Both parts read the same state, so the factory key and the window correlation id appear in
    /// the entry point descriptor and in the ambassador layout alike.
    /// </summary>
    public Task<MissionControlComponentLayout> Create( RemoteViewModelState state ) =>
        ThreadingExtensions.FromValue( new MissionControlComponentLayout( ExtractEntryPointInstanceId( state ), ExtractAmbassadorComponentLayout( state ) ) );

    /// <summary>
    /// The component layout is always empty because the saved state carries none.
    /// </summary>
    private static AmbassadorComponentLayout ExtractAmbassadorComponentLayout( RemoteViewModelState state ) =>
        new( componentKey: state.RemoteContentKey,
             regionKey: state.RemoteViewId,
             factoryKey: state.RemoteContentFactoryKey,
             componentLayout: string.Empty,
             state.RemoteWindowCorrelationId );

    /// <summary>
    /// The application id is the fixed literal shown, so only RemoteAppInstanceId.Value and the
    /// correlation id, turned into a string, vary from one state to another.
    /// </summary>
    private ApplicationEntryPointInstanceDescriptor ExtractEntryPointInstanceId( RemoteViewModelState state ) =>
        new( new ApplicationInstanceDescriptor( "DO_NOT_USE_THIS_APP_ID", state.RemoteAppInstanceId.Value ),
             new EntryPointInstanceDescriptor( state.RemoteContentFactoryKey, state.RemoteWindowCorrelationId.ToString() ) );
}
