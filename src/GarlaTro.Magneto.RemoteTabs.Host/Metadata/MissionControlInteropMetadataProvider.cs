/*
 * Registers a content information extractor and a state data converter during initialization. The
 * converter takes remote view model state saved under its versioned key and produces a component
 * layout under the layout state key.
 */
using GarlaTro.Magneto.MissionControl.Contracts.Layout;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.StateSerialization.Builders;

namespace GarlaTro.Magneto.RemoteTabs.Host.Metadata
{
    internal sealed class MissionControlInteropMetadataProvider : BaseRegistrationMetadataProvider
    {
        protected override void Initialize()
        {
            Register<RemoteTabHostContentInformationExtractor>();

            // The converter declares the extractor registered above as its prerequisite, so the
            // extractor must stay registered for the conversion to run.
            RegisterBuilder(
                new StateDataConverterBuilder()
                .WithOriginalKey<RemoteViewModelState>(WellKnowRemoteViewModelStateKeys.RemoteViewModelStateKeyV1)
                .WithTargetKey<MissionControlComponentLayout>(GarlaTro.Magneto.Ambassador.Contracts.WellKnownAmbassadorStateKeys.MissionControlComponentLayoutStateKeyV1)
                .WithConverterPrerequisite<RemoteTabHostContentInformationExtractor>(new Prerequisite<RemoteTabHostContentInformationExtractor>())
            );
        }
    }
}
