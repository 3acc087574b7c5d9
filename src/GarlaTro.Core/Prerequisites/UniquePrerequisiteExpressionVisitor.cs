/*
 * Collects the distinct leaf prerequisites of an expression into a HashSet, so a prerequisite
 * repeated across branches is kept once.
 */
using System.Collections.Generic;
using GarlaTro.Contracts.Prerequisites;
using BrariVan.Common;

namespace GarlaTro.Core.Prerequisites
{
    public sealed class UniquePrerequisiteExpressionVisitor : BasePrerequisiteExpressionVisitor
    {
        private readonly HashSet<BasePrerequisite> _prerequisites = new HashSet<BasePrerequisite>();

        /// <summary>
        /// Hands out the live set; visiting more expressions with the same instance keeps adding to
        /// it.
        /// </summary>
        public HashSet<BasePrerequisite> Prerequisites
        {
            get { return _prerequisites; }
        }

        public override void Visit(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            _prerequisites.Add(prerequisite);
        }
    }
}
