/*
 * Shared prerequisite instances that name core services, such as metadata streams, scheduling and
 * the repository, so every part of the program refers to the same objects.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Contracts
{
    public static class WellKnownCorePrerequisites
    {
        private enum CorePrerequisites
        {
            MetadataProcessed
        }

        /// <summary>
        /// Metadata delivers items one at a time, while MetadataBatch delivers them in groups as
        /// enumerables.
        /// </summary>
        public static readonly Prerequisite<IObservable<BaseMetadata>> Metadata = new ();
        public static readonly Prerequisite<IObservable<IEnumerable<BaseMetadata>>> MetadataBatch = new ();
        /// <summary>
        /// Typed DBNull, whose only value is DBNull.Value, so the value carries nothing. The
        /// private enum key keeps it distinct from other DBNull prerequisites.
        /// </summary>
        public static readonly Prerequisite<DBNull> MetadataProcessed = new KeyedPrerequisite<CorePrerequisites, DBNull>(CorePrerequisites.MetadataProcessed);

        /// <summary>
        /// Scheduler and TaskFactory are independent prerequisites; neither is derived from the
        /// other here.
        /// </summary>
        public static readonly Prerequisite<TaskScheduler> Scheduler = new ();
        public static readonly Prerequisite<TaskFactory> TaskFactory = new ();
        public static readonly Prerequisite<IPrerequisiteRepository> Repository = new();
    }
}
