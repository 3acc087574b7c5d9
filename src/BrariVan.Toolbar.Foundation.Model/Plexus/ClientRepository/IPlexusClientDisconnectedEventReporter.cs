/*
 * Declares a report on a disconnected interop client, with its connection time, life span and
 * reconnection attempt number.
 */
using System;
using Plexus.Interop;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ClientRepository;

internal interface IPlexusClientDisconnectedEventReporter
{
    void ReportClientDisconnected(IClient client, DateTimeOffset connectionTime, TimeSpan clientLifeSpan, int reconnectionAttempt);
}
