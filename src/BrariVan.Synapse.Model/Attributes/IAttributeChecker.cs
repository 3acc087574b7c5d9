namespace BrariVan.Synapse.Model.Attributes
{
    /// <summary>
    /// Interface for checking an action or messahe attributes
    /// </summary>
    public interface IAttributeChecker
    {
        /// <summary>
        /// Check a single attribute
        /// </summary>
        /// <param name="attribute">Attribute to check</param>
        /// <returns>Returns true of attribute passed the check, fals if not</returns>
        bool Check(IActionAttribute attribute);

        /// <summary>
        /// Check group of attributes
        /// </summary>
        /// <param name="attributes">List of attributes to check</param>
        /// <returns>Return true if all attributes have passed the check, false if not</returns>
        bool Check(params IActionAttribute[] attributes);
    }
}
