/*
 * Registers the toolbar's URI handler through a single parameterless call; how registration
 * happens is left to the implementer.
 */
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Logging;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI;
using JetBrains.Annotations;
using Plexus.Interop;
using System.Security.Cryptography;

namespace BrariVan.Toolbar.UI.Services.UriHandling
{
    internal interface IUriHandlerRegistrationService
    {
        void RegisterUriHandler();
    }
}
