/*
 * Chooses whether a requested Magneto window is built by the remote factory or by the in-process
 * factory. Create reads the view metadata from the component context. It picks the remote path
 * only if remote tabs are enabled, a host id is configured, the view's style is Default and the
 * remote dock manager is enabled. Otherwise it uses the in-process factory. The decision and each
 * of its inputs are logged before the call is delegated, and all configuration is fixed at
 * construction.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.MetadataReaders;
using BrariVan.Shell.Contracts.Modularity.Metadata;

using GarlaTro.UI.Modularity;


namespace GarlaTro.Magneto.UI.Windows
{
    internal sealed class MagnetoWindowFactory : IFactory<ComponentContext, UiKey, Task<IMagnetoWindow>>
    {
        private static readonly ILog Logger = LogManager.GetLogger<MagnetoWindowFactory>();

        private readonly bool _useRemoteTabs;
        private readonly string _magnetoHostId;
        private readonly bool _remoteDockManagerEnabled;
        private readonly IFactory<ComponentContext, Task<IMagnetoWindow>> _inProcWindowFactory;
        private readonly IFactory<ComponentContext, UiKey, Task<IMagnetoWindow>> _remoteWindowFactory;

        public MagnetoWindowFactory(
            bool useRemoteTabs,
            string magnetoHostId,
            bool remoteDockManagerEnabled,
            IFactory<ComponentContext, Task<IMagnetoWindow>> inProcWindowFactory,
            IFactory<ComponentContext, UiKey, Task<IMagnetoWindow>> remoteWindowFactory
            )
        {
            // Only the two delegate factories are checked; magnetoHostId may be null, which just
            // rules out remote creation.
            Guard.ArgumentIsNotNull(inProcWindowFactory, nameof(inProcWindowFactory));
            Guard.ArgumentIsNotNull(remoteWindowFactory, nameof(remoteWindowFactory));

            _useRemoteTabs = useRemoteTabs;
            _magnetoHostId = magnetoHostId;
            _remoteDockManagerEnabled = remoteDockManagerEnabled;
            _inProcWindowFactory = inProcWindowFactory;
            _remoteWindowFactory = remoteWindowFactory;
        }

        public Task<IMagnetoWindow> Create(ComponentContext context, UiKey contentContainerUiKey)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));

            // A fresh reader visits the context metadata on every call so its Style reflects this
            // context's view.
            var viewDescriptor = new ViewMetadataReader();
            context.Metadata.Accept(viewDescriptor);

            // A null or empty host id counts as unset and forces the in-process path.
            var isMagnetoHostIdSet = !string.IsNullOrEmpty(_magnetoHostId);

            var contextViewApplicableForRemoteTabs = ContextViewApplicableForRemoteTabs(viewDescriptor);

            // All four conditions must hold; for example, remote tabs on, host id set and Default
            // style but the dock manager disabled still yields an in-process window.
            var createRemoteWindow = _useRemoteTabs
                                     && isMagnetoHostIdSet
                                     && contextViewApplicableForRemoteTabs
                                     && _remoteDockManagerEnabled;

            Logger.InfoFormat("Opening magneto window remote={0} " +
                              "(useRemoteTabs={1} " +
                              "& isMagnetoHostIdSet={2} " +
                              "& contextViewApplicableForRemoteTabs={3} " +
                              "& remoteDockManagerEnabled = {4})",
                createRemoteWindow,
                _useRemoteTabs, isMagnetoHostIdSet, contextViewApplicableForRemoteTabs, _remoteDockManagerEnabled);

            // Only the remote factory receives the content container key; the in-process factory
            // takes just the context, so the key goes unused there.
            return createRemoteWindow
                ? _remoteWindowFactory.Create(context, contentContainerUiKey)
                : _inProcWindowFactory.Create(context);
        }

        /// <summary>
        /// Only views whose style is exactly ViewStyle.Default qualify; a missing style does not.
        /// </summary>
        private bool ContextViewApplicableForRemoteTabs(ViewMetadataReader contextViewDescriptor)
        {
            var viewStyle = contextViewDescriptor.Style;
            return viewStyle != null && viewStyle == ViewStyle.Default;
        }
    }
}
