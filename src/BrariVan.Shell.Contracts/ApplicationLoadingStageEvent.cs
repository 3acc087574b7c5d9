/*
 * Immutable description of one loading stage: a required name and key, an optional parent key and
 * an optional progress and total pair, all checked once in the constructor and read-only
 * afterwards.
 */
using BrariVan.Common;

namespace BrariVan.Shell.Contracts
{
    public class ApplicationLoadingStageEvent
    {
        public ApplicationLoadingStageEvent(string stageName, object key, object parentKey = null, int? progress = null, int? total = null)
        {
            Guard.ArgumentIsNotNull(stageName, "stageName");
            Guard.ArgumentIsNotNull(key, "key");
            // Progress and total must be given together or not at all; for example, progress 3
            // with a null total is rejected here.
            Guard.ArgumentSatisfies((progress.HasValue && total.HasValue) || (!progress.HasValue && !total.HasValue), "progress",
                "Inconsistent total and progress values. Total and progress should be either both nulls or both not null.");

            if (progress.HasValue && total.HasValue)
            {
                // With both given, the checks require 0 <= progress <= total and total > 0.
                // Progress 3 of 10 passes, 0 of 0 fails because total must be positive, and 11 of
                // 10 fails the last check.
                Guard.ArgumentSatisfies(progress.Value >= 0, "progress", "Progress should be greater or equal than 0.");
                Guard.ArgumentSatisfies(total.Value > 0, "total", "Total should be greater than 0.");
                Guard.ArgumentSatisfies(progress.Value <= total.Value, "progress", "Inconsistent total and progress values. Progress should be less or equal than total.");
            }


            StageName = stageName;
            Key = key;
            // The parent key is not checked, so it may be null.
            ParentKey = parentKey;
            Progress = progress;
            Total = total;
        }

        public string StageName { get; private set; }

        public object Key { get; private set; }

        public object ParentKey { get; private set; }

        public int? Progress { get; private set; }

        public int? Total { get; private set; }
    }
}
