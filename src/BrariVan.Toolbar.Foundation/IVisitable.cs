namespace BrariVan.Toolbar.Foundation
{
    /// <summary>
    /// Represents an element on which a visitor operates on.
    /// </summary>
    /// <typeparam name="TVisitor">the interface of the visitor</typeparam>
    public interface IVisitable<in TVisitor>
    {
        /// <summary>
        /// The accept method of the element
        /// </summary>
        /// <param name="visitor">The visitor to be processing this element.</param>
        void Accept(TVisitor visitor);
    }
}
