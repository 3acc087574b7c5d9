namespace BrariVan.Synapse.Model.Attributes
{
    /// <summary>
    /// The action attribute provides runtime with information
    /// about deprecated actions for information purposes
    /// or design time for warning and code highlighting.
    /// </summary>
    public interface IActionObsoleteAttribute : IActionAttribute
    {
        /// <summary>
        /// Property contains the information about
        /// suggested usage of the new actions/messages
        /// </summary>
        string Message { get; }
    }
}
