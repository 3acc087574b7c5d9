/*
 * Contract that returns the next cut-off point as a date with offset.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Model.SessionExpiry
{
    public interface IShutdownCheckService
    {
        DateTimeOffset GetNextCutOffPoint();
    }
}
