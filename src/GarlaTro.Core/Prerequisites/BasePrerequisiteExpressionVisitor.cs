/*
 * Gives every hook of IPrerequisiteExpressionVisitor a do-nothing default, so a subclass overrides
 * only the nodes it cares about. Each hook rejects a null argument through Guard before doing
 * anything else.
 */
using GarlaTro.Contracts.Prerequisites;
using BrariVan.Common;

namespace GarlaTro.Core.Prerequisites
{
    public abstract class BasePrerequisiteExpressionVisitor : IPrerequisiteExpressionVisitor
    {
        /// <summary>
        /// Each VisitEnter answers true. None of the subclasses in these files overrides an enter
        /// hook, so they all keep that answer.
        /// </summary>
        public virtual bool VisitEnter(AndPrerequisiteExpression prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");
            return true;
        }

        public virtual void VisitLeave(AndPrerequisiteExpression prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");
        }

        public virtual bool VisitEnter(OrPrerequisiteExpression prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");
            return true;
        }

        public virtual void VisitLeave(OrPrerequisiteExpression prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");
        }

        public virtual bool VisitEnter(NotPrerequisiteExpression prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");
            return true;
        }

        public virtual void VisitLeave(NotPrerequisiteExpression prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");
        }

        /// <summary>
        /// This is the leaf hook that the evaluators and the unique-prerequisite collector override
        /// to push or record a prerequisite.
        /// </summary>
        public virtual void Visit(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");
        }

        public virtual void Visit(TruePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");
        }
    }
}
