using System;
using System.Collections.Generic;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.UI.WhatsNew
{
    /// <summary>
    /// Feature usage events to be raised by whoever serves them.
    /// </summary>
    internal interface IFeatureUsageEventProvider
    {
        event Action<FeatureUsageEventDto> FeatureUsageRaiseRequest;

        event Action<IEnumerable<FeatureUsageEventDto>> FeatureUsageRaiseRequests;
    }
}
