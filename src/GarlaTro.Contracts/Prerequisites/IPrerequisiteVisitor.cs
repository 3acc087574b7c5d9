namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary>
    /// Defines a visitor on the prerequisite expression.
    /// </summary>
    public interface IPrerequisiteVisitor
    {
        /// <summary>
        /// Visits the specified prerequisite.
        /// </summary>
        /// <typeparam name="TPrerequisite">The type of the prerequisite.</typeparam>
        /// <param name="prerequisite">The prerequisite.</param>
        /// <returns>The result.</returns>
        bool VisitEnter<TPrerequisite>(Prerequisite<TPrerequisite> prerequisite);

        /// <summary>
        /// Visits the specified prerequisite.
        /// </summary>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <typeparam name="TPrerequisite">The type of the prerequisite.</typeparam>
        /// <param name="prerequisite">The prerequisite.</param>
        /// <returns>The result.</returns>
        bool VisitEnter<TKey, TPrerequisite>(KeyedPrerequisite<TKey, TPrerequisite> prerequisite);

        /// <summary>
        /// Visits the specified prerequisite.
        /// </summary>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <param name="prerequisite">The prerequisite.</param>
        /// <returns>The result.</returns>
        bool VisitEnter<TKey>(Permission<TKey> prerequisite);

        /// <summary>
        /// Visits the specified prerequisite.
        /// </summary>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <param name="prerequisite">The prerequisite.</param>
        /// <returns>The result.</returns>
        bool VisitEnter<TKey>(ObservablePermission<TKey> prerequisite);

        /// <summary>
        /// Visits the specified prerequisite.
        /// </summary>
        /// <typeparam name="TPrerequisite">The type of the prerequisite.</typeparam>
        /// <param name="prerequisite">The prerequisite.</param>
        void VisitLeave<TPrerequisite>(Prerequisite<TPrerequisite> prerequisite);

        /// <summary>
        /// Visits the specified prerequisite.
        /// </summary>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <typeparam name="TPrerequisite">The type of the prerequisite.</typeparam>
        /// <param name="prerequisite">The prerequisite.</param>
        void VisitLeave<TKey, TPrerequisite>(KeyedPrerequisite<TKey, TPrerequisite> prerequisite);

        /// <summary>
        /// Visits the specified prerequisite.
        /// </summary>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <param name="prerequisite">The prerequisite.</param>
        void VisitLeave<TKey>(Permission<TKey> prerequisite);

        /// <summary>
        /// Visits the specified prerequisite.
        /// </summary>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <param name="prerequisite">The prerequisite.</param>
        void VisitLeave<TKey>(ObservablePermission<TKey> prerequisite);
    }
}
