/*
 * Contract that adds command-line entries into a caller-supplied string dictionary, based on proxy
 * settings, app type and location URI.
 */
using System;
using System.Collections.Generic;
using BrariVan.Toolbar.Foundation.Proxy;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.CommandLine
{
    public interface ICommandLineParametersAppender
    {
        void AppendParameters(ProxySettings proxySettings, AppType appType, Uri locationUri, IDictionary<string, string> dictionary);
    }
}
