using System;
using System.Collections.Generic;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.UI.WhatsNew
{
    /// <summary>
    /// The event side of the what's new bridge: the workspace manager handles each request.
    /// </summary>
    public interface IWhatsNewConsumer
    {
        event Action<GetListArgs> ListRequest;
        event Action<MarkAsReadArgs> MarkAsReadRequest;
        event Action<string> OpenWhatsNewArticleRequest;
        event Action<LoadImageArgs> ImageRequest;
        event Action<FeatureUsageEventDto> FeatureUsageRaiseRequest;
        event Action<IEnumerable<FeatureUsageEventDto>> FeatureUsageRaiseRequests;
    }
}
