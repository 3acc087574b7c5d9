using System;

namespace GarlaTro.Magneto.UI.WhatsNew
{
    /// <summary>
    /// The requests the what's-new screens make, for the side that serves them to answer.
    /// </summary>
    internal interface IWhatsNewConsumer : IFeatureUsageEventProvider
    {
        event Action<GetListArgs> ListRequest;

        event Action<MarkAsReadArgs> MarkAsReadRequest;

        event Action<string> OpenWhatsNewArticleRequest;

        event Action<LoadImageArgs> ImageRequest;
    }
}
