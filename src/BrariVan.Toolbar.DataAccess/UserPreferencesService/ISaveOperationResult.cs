/*
 * Result of a preferences save: a status plus the nullable timestamp and the entity tag.
 */
using System;

namespace BrariVan.Toolbar.DataAccess.UserPreferencesService
{
    public interface ISaveOperationResult
    {
        SaveOperationStatus Status { get; }
        DateTimeOffset? Timestamp { get; }
        string EntityTag { get; }
    }
}
