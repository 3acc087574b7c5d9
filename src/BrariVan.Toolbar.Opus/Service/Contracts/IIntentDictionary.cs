using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BrariVan.Toolbar.Opus.Service.Contracts
{
    /// <summary>
    /// The parameters of an intent: each intent key with its values.
    /// </summary>
    internal interface IIntentDictionary : IReadOnlyDictionary<string, ReadOnlyCollection<string>>
    {
    }
}
