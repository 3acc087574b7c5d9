using System;
using System.Collections.Generic;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.Automation.Flyout
{
    /// <summary>
    /// Defines a contract that allows performing UI automation for a flyout.
    /// </summary>
    public interface IFlyoutAutomationAdapter
    {
        /// <summary>
        /// The same work as the flyout calls of the automation service, carried out in process.
        /// </summary>
        FlyoutAutomationDescriptorDto GetDescriptorDto();

        void SetState(IDictionary<string, object> state);

        void ExecuteAction(Guid actionId);

        void ExecuteInternalCommand(Guid commandId);
    }
}
