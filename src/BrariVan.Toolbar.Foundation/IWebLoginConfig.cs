/*
 * Lists login endpoint URIs: single named endpoints, a sequence of alternatives, and a method that
 * returns all login servers.
 */
using System;
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation
{
    public interface IWebLoginConfig
    {
        Uri WebSsoLoginUri { get; }

        Uri WebSsoUri { get; }

        IEnumerable<Uri> AlternativeLogins { get; }

        Uri AzureMfaLoginUri { get; }

        Uri BotLoginUri { get; }

        IEnumerable<Uri> GetAllLoginServers();
    }
}
