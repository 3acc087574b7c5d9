/*
 * Gathers the distinct prerequisites met while walking metadata. VisitLeave adds each one to a
 * HashSet that the Prerequisites property exposes directly.
 */
using System.Collections.Generic;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Core.Metadata;
using BrariVan.Common;

namespace GarlaTro.Core.Prerequisites
{
    public sealed class UniquePrerequisiteVisitor : BaseMetadataVisitor
    {
        private readonly HashSet<BasePrerequisite> _prerequisites = new HashSet<BasePrerequisite>();

        public HashSet<BasePrerequisite> Prerequisites
        {
            get { return _prerequisites; }
        }

        public override void VisitLeave(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            // Add ignores a prerequisite equal to one the set already holds.
            Prerequisites.Add(prerequisite);
        }
    }
}
