/*
 * WCF service that hands a remote caller the layout of the area described by its
 * PlaceHolderContext, built on top of a native handle contract. GetLayout answers synchronously,
 * and the BeginGetLayoutAsync/EndGetLayoutAsync pair exposes the same result in the
 * asynchronous-pattern form. With no context, every call returns null.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Shell.Contracts;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace BrariVan.Toolbar.Foundation.UI.Workspaces
{
    /// <summary>
    /// One instance serves all calls, concurrently and without a synchronization context; its only
    /// per-instance state is the context assigned in the constructor.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple,
        UseSynchronizationContext = false, IncludeExceptionDetailInFaults = true)]
    [ManualRegistration]
    public class NativeHandleContractService : NativeHandleContractServiceBase, ILayoutExtension,
        IClientServiceExtension
    {
        private readonly PlaceHolderContext _placeHolderContext;
        private static ILog Log = LogManager.GetLogger<NativeHandleContractService>();

        public NativeHandleContractService(System.AddIn.Contract.INativeHandleContract source,
            INativeHandleContractOwner owner, PlaceHolderContext placeHolderContext) : base(source, owner)
        {
            _placeHolderContext = placeHolderContext;
        }

        public IAsyncResult BeginGetLayoutAsync(AsyncCallback callback, object asyncState)
        {
            // The layout is computed immediately and wrapped in an already completed task, then
            // adapted to the Begin/End pattern through TaskHelper.ToApm.
            return TaskHelper.ToApm(Task.FromResult(PrepareRemoteLayoutDto()), callback, asyncState);
        }

        public SerializedRemoteAreaLayout EndGetLayoutAsync(IAsyncResult result)
        {
            // Returns the task's result only when the task has completed, and null otherwise.
            var task = result as Task<SerializedRemoteAreaLayout>;
            if (task.IsCompleted)
                return task.Result;
            return null;
        }

        public SerializedRemoteAreaLayout GetLayout()
        {
            return PrepareRemoteLayoutDto();
        }

        private SerializedRemoteAreaLayout PrepareRemoteLayoutDto()
        {
            if (_placeHolderContext != null)
            {
                Log.Debug(
                    $"{nameof(PrepareRemoteLayoutDto)}: requested {_placeHolderContext.AreaId} with layout {_placeHolderContext.InnerLayout}");
                // Carries the area id and that area's inner layout from the context.
                return new SerializedRemoteAreaLayout(_placeHolderContext.AreaId, _placeHolderContext.InnerLayout);
            }

            return null;
        }
    }
}
