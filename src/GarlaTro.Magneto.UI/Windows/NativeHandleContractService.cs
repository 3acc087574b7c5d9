/*
 * Exposes a remote window to other processes as a WCF service and forwards its layout, state,
 * host-area, closing and selection calls to the owning window. One instance serves every call,
 * concurrently and off any synchronization context. A layout request fetches the owner's layout
 * and serializes its content layout to a string. This happens either through an asynchronous
 * Begin/End pair or through a blocking call.
 */
using System;
using System.AddIn.Contract;
using System.ServiceModel;
using System.Threading.Tasks;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Infrastructure.Contracts;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.Magneto.UI.Windows
{
    [ServiceBehavior(
        InstanceContextMode = InstanceContextMode.Single,
        ConcurrencyMode = ConcurrencyMode.Multiple,
        UseSynchronizationContext = false,
        IncludeExceptionDetailInFaults = true)]
    internal class NativeHandleContractService : NativeHandleContractServiceBase, 
        ILayoutExtension,
        IClientServiceExtension,
        IClientStateExtension,
        IHostAreaExtension,
        IClosingProtocolExtension,
        ISelectionExtension
    {
        private readonly TaskFactory _backgroundTaskFactory;
        private readonly ISerializer _componentLayoutSerializer;
        private readonly IRemoteMagnetoWindow _owner;

        public NativeHandleContractService(INativeHandleContract source, IRemoteMagnetoWindow owner, 
            ISerializer componentLayoutSerializer, TaskFactory backgroundTaskFactory)
            : base(source, owner)
        {
            Guard.ArgumentIsNotNull(componentLayoutSerializer, "componentLayoutSerializer");
            Guard.ArgumentIsNotNull(backgroundTaskFactory, "backgroundTaskFactory");
            _owner = owner;
            _componentLayoutSerializer = componentLayoutSerializer;
            _backgroundTaskFactory = backgroundTaskFactory;
        }

        /// <summary>
        /// The conversion runs on the background scheduler. The task is then wrapped as an
        /// IAsyncResult for WCF's asynchronous pattern and is later handed back to
        /// EndGetLayoutAsync.
        /// </summary>
        public IAsyncResult BeginGetLayoutAsync(AsyncCallback callback, object asyncState)
        {
            return _owner.GetLayout().ContinueSynchronouslyWith(t => Convert(t.Result), _backgroundTaskFactory.Scheduler).ToApm(callback, asyncState, _backgroundTaskFactory.Scheduler);
        }

        public SerializedRemoteAreaLayout EndGetLayoutAsync(IAsyncResult result)
        {
            // Casts the IAsyncResult back to the layout task; Result blocks until it completes and
            // rethrows any failure wrapped in an AggregateException.
            return ((Task<SerializedRemoteAreaLayout>)result).Result;
        }


        public SerializedRemoteAreaLayout GetLayout()
        {
            // Blocks the calling thread while a background task waits for the owner's layout and
            // converts it.
            return _backgroundTaskFactory.StartNew(() => Convert(_owner.GetLayout().Result)).Result;
        }

        /// <summary>
        /// Keeps the area id and replaces the content layout with its string form from the
        /// component layout serializer.
        /// </summary>
        private SerializedRemoteAreaLayout Convert(RemoteAreaLayout areaLayout)
        {
            return new SerializedRemoteAreaLayout(areaLayout.AreaId,
                _componentLayoutSerializer.SerializeToString(areaLayout.RemoteWindowContentLayout));
        }

        /// <summary>
        /// This member and each one after it pass the call straight to the owner without change.
        /// </summary>
        public void SetIsSingleComponent(bool alone)
        {
            _owner.SetIsSingleComponent(alone);
        }

        public void SetIsTitleOverriden(bool overriden)
        {
            _owner.SetIsTitleOverriden(overriden);
        }

        public void SetHostAreaId(UiKey hostAreaId)
        {
            _owner.SetHostAreaId(hostAreaId);
        }

        public GarlaTro.UI.Contracts.Modularity.ComponentParts.OnBeforeCloseWarningDto RaiseOnBeforeClose()
        {
            return _owner.RaiseOnBeforeClose();
        }

        public void RaisePerformClosingAction()
        {
            _owner.RaisePerformClosingAction();
        }

        public void SetIsSelected(bool isSelected)
        {
            _owner.SetIsSelected(isSelected);
        }
    }
}
