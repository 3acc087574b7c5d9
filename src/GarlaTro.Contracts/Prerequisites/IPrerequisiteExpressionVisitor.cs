namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary>
    /// Defines a visitor on the prerequisite expression.
    /// </summary>
    public interface IPrerequisiteExpressionVisitor
    {
        /// <summary>
        /// Visits the specified expression.
        /// </summary>
        /// <param name="prerequisite">The meta data.</param>
        /// <returns>The result.</returns>
        bool VisitEnter(AndPrerequisiteExpression prerequisite);

        /// <summary>
        /// Visits the specified expression.
        /// </summary>
        /// <param name="prerequisite">The prerequisite.</param>
        void VisitLeave(AndPrerequisiteExpression prerequisite);

        /// <summary>
        /// Visits the specified meta data.
        /// </summary>
        /// <param name="prerequisite">The meta data.</param>
        /// <returns>The result.</returns>
        bool VisitEnter(OrPrerequisiteExpression prerequisite);

        /// <summary>
        /// Called when exiting the visit.
        /// </summary>
        /// <param name="prerequisite">The prerequisite.</param>
        void VisitLeave(OrPrerequisiteExpression prerequisite);

        /// <summary>
        /// Visits the specified meta data.
        /// </summary>
        /// <param name="prerequisite">The meta data.</param>
        /// <returns>The result.</returns>
        bool VisitEnter(NotPrerequisiteExpression prerequisite);

        /// <summary>
        /// Called when exiting the visit.
        /// </summary>
        /// <param name="prerequisite">The prerequisite.</param>
        void VisitLeave(NotPrerequisiteExpression prerequisite);

        /// <summary>
        /// Visits the specified prerequisite.
        /// </summary>
        /// <param name="prerequisite">The prerequisite.</param>
        void Visit(BasePrerequisite prerequisite);

        /// <summary>
        /// Visits the specified prerequisite.
        /// </summary>
        /// <param name="prerequisite">The prerequisite.</param>
        void Visit(TruePrerequisite prerequisite);
    }
}
