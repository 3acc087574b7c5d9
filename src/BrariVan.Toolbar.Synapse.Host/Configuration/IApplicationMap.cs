/*
 * Extends the contract-level map of the same name with per-application checks for multi-machine
 * and bridge use, a listing of all items, and a lookup from a synapse name to an app key.
 */
using System.Collections.Generic;

using BrariVan.Synapse.Model.References;
using BrariVan.Toolbar.Opus.Service.Contracts;

namespace BrariVan.Toolbar.Synapse.Host.Configuration
{
    interface IApplicationMap : BrariVan.Toolbar.Opus.Service.Contracts.IApplicationMap
    {
        bool IsMultiMachine(IApplicationReference appReference);

        bool IsPlexusBridgeEnabled(IApplicationReference appReference);

        ICollection<ApplicationMapItem> GetAllItems();
        string GetAppKey(string synapseName);
    }
}
