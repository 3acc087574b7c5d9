/*
 * Declares a class as a migration: each attribute gives an id, the startup step it runs in, how
 * often it repeats and how a failure is treated. AllowMultiple lets one class carry several, and
 * each is registered and tracked on its own.
 */
using System;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.UI.Services.ToolbarMigrationService
{
    /// <summary>
    /// Migration attribute that registers a migration class step and other meta.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MigrationAttribute : Attribute, IMigrationMeta
    {
        /// <summary>
        /// With the defaults, a plain migration runs once, and if it throws it is left unrecorded,
        /// so it is tried again the next time its step runs.
        /// </summary>
        public MigrationAttribute(string id, MigrationStep step, MigrationOccurrence occurrence = MigrationOccurrence.Once, MigrationErrorTolerance errorTolerance = MigrationErrorTolerance.DoNotMarkAsCompletedOnException)
        {
            Argument.RequireNotNullOrEmpty(id, "id");

            Id = id;
            Step = step;
            Occurrence = occurrence;
            ErrorTolerance = errorTolerance;
        }

        /// <summary>
        /// Unique identifier
        /// </summary>
        public string Id { get; set; }

        public MigrationStep Step { get; set; }

        public MigrationOccurrence Occurrence { get; set; }

        public MigrationErrorTolerance ErrorTolerance { get; set; }
    }
}
