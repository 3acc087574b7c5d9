/*
 * Read-only view of one toolbar session: its id, start and close times, optional shutdown reason,
 * and its reporting and crash flags.
 */
using BrariVan.Toolbar.DataAccess.Analytic;
using System;

namespace BrariVan.Toolbar.Foundation.Model
{
    public interface IToolbarLifetimeSettings
    {
        Guid SessionId { get; }
        DateTime CloseDate { get; }
        DateTime StartTime { get; }
        ShutdownReason? ShutdownReason { get; }
        bool ShouldReportEvent { get; }
        bool Crushed { get; }
    }
}
