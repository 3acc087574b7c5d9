/*
 * Declares resolving a system proxy Uri for a target Uri.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Model.Proxy;

public interface ISystemProxyResolver
{
    Uri ResolveSystemProxy(Uri uri);
}
