/*
 * Classifies either a response or an exception as a proxy connectivity error.
 */
using System;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    internal interface IProxyConnectivityErrorChecker
    {
        bool IsProxyConnectivityErrorResponse(IResponse response);
        bool IsProxyConnectivityErrorException(Exception e);
    }
}
