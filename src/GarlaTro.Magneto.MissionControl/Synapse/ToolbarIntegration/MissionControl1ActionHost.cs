/*
 * Serves requests from the toolbar over Synapse by turning message types into controller calls and
 * turning the results back into messages. LoadLayout1 converts each incoming item into a
 * MissionControlComponentLayout and passes the array to the controller. GetLayout1 and
 * BringToFront1 wrap the controller's results in reply messages. Every continuation runs on the
 * background scheduler given to the constructor. Ambassador component layouts are serialized and
 * deserialized by the controller itself, which is why the layout conversions are instance methods.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrariVan;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Synapse.Client;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.Contracts.Layout;

namespace GarlaTro.Magneto.MissionControl.Synapse.ToolbarIntegration
{
    internal sealed class MissionControl1ActionHost : IMissionControl1ActionHost
    {
        private readonly IMissionControlController _controller;
        private readonly TaskScheduler _backgroundTaskScheduler;

        public MissionControl1ActionHost(IMissionControlController controller, TaskScheduler backgroundTaskScheduler)
        {
            Guard.ArgumentIsNotNull(controller, nameof(controller));
            Guard.ArgumentIsNotNull(backgroundTaskScheduler, nameof(backgroundTaskScheduler));
            _controller = controller;
            _backgroundTaskScheduler = backgroundTaskScheduler;
        }

        public Task<VoidMessage1> LoadLayout1(MissionControlComponentLayoutItemCollectiionMessage1 message, IInvocationContext invocationContext)
        {
            MissionControlComponentLayout[] param = message.Items.Select(Convert).ToArray();
            // ConvertToVoidMessage rethrows the inner exception when the load fails. The returned
            // task then faults with the controller's own error instead of completing with an empty
            // reply.
            return _controller.LoadLayout(param).ContinueWith(t => ConvertToVoidMessage(t), _backgroundTaskScheduler);
        }

        public Task<MissionControlComponentLayoutItemCollectiionMessage1> GetLayout1(VoidMessage1 message, IInvocationContext invocationContext)
        {
            // If GetLayout faults, reading t.Result inside the continuation throws, so the reply
            // task faults as well and no empty collection is sent.
            return _controller.GetLayout().ContinueWith(t => Convert(t.Result), _backgroundTaskScheduler);
        }

        public Task<BooleanMessage1> BringToFront1(UiKeyMessage1 message, IInvocationContext invocationContext)
        {
            // The raw string value is rebuilt into a UiKey before the controller sees it. The
            // controller's bool comes back wrapped by the static Convert overload.
            return _controller.BringToFront(UiKey.Create(message.Value)).ContinueWith(t => Convert(t.Result), _backgroundTaskScheduler);
        }

        public Task<VoidMessage1> PrepareToShutdown1(VoidMessage1 message, IInvocationContext invocationContext)
        {
            // Completes at once with an empty reply and makes no controller call.
            return VoidMessage1.NewBuilder().Build().FromValue();
        }

        private static BooleanMessage1 Convert(bool result)
        {
            return BooleanMessage1.NewBuilder().SetValue(result).Build();
        }

        /// <summary>
        /// Only the first inner exception is rethrown, and any others are dropped. A cancelled task
        /// has no Exception, so it still yields VoidMessage1.Instance.
        /// </summary>
        private static VoidMessage1 ConvertToVoidMessage(Task task)
        {
            if (task.Exception != null)
            {
                throw task.Exception.InnerException;
            }

            return VoidMessage1.Instance;
        }

        #region MissionControlComponentLayout Conversions

        private MissionControlComponentLayoutItemCollectiionMessage1 Convert(MissionControlComponentLayout[] items)
        {
            return MissionControlComponentLayoutItemCollectiionMessage1
                .NewBuilder()
                .SetItems(items.Select(Convert))
                .Build();
        }

        private MissionControlComponentLayoutItemMessage1 Convert(MissionControlComponentLayout message)
        {
            return MissionControlComponentLayoutItemMessage1.NewBuilder()
                .SetEntryPointId(message.EntryPointId.ToString())
                .SetEntryPointLaunchId(message.EntryPointLaunchId)
                .SetApplicationId(message.ApplicationId)
                .SetApplicationInstanceId(message.ApplicationInstanceId)
                .SetAmbassadorComponent(this._controller.SerializeAmbassadorComponentLayout(message.AmbassadorComponent))
                .SetIsInProcAmbassadorComponent(message.IsInProcAmbassadorComponent)
                .Build();

        }

        private MissionControlComponentLayout Convert(MissionControlComponentLayoutItemMessage1 message)
        {
            return new MissionControlComponentLayout(UiKey.Create(message.EntryPointId), message.EntryPointLaunchId, message.ApplicationId, message.ApplicationInstanceId,
                this._controller.DeserializeAmbassadorComponentLayout(message.AmbassadorComponent), message.IsInProcAmbassadorComponent);
        }

        #endregion
    }
}
