/*
 * Immutable result of a preference save: a status, plus an optional timestamp and entity tag that
 * stay null when the constructor omits them.
 */
using System;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;

namespace BrariVan.Toolbar.DataAccess.Http.UserPreferencesService
{
    internal class SaveOperationResult : ISaveOperationResult
    {
        public SaveOperationStatus Status { get; private set; }
        public DateTimeOffset? Timestamp { get; private set; }
        public string EntityTag { get; private set; }

        public SaveOperationResult(SaveOperationStatus status, DateTimeOffset? timestamp = null, string entityTag = null)
        {
            Status = status;
            Timestamp = timestamp;
            EntityTag = entityTag;
        }
    }
}
