using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.References;
using System.Collections.Generic;

namespace BrariVan.Synapse.Model.Aggregation
{
    /// <summary>
    /// Contains set of metadata
    /// </summary>
    public interface IMetadataDictionary
    {
        /// <summary>
        /// SuperUser for which application could be launched always
        /// </summary>
        IApplicationReference SuperUser { get; }

        /// <summary>
        /// Gets all applications defined in dictionary
        /// </summary>
        /// <returns>List of the applications</returns>
        IEnumerable<IApplicationReference> GetApplications();

        /// <summary>
        /// Gets service description having specified service reference
        /// </summary>
        /// <param name="reference">Reference to an application</param>
        /// <returns>Application</returns>
        IService GetService(IApplicationReference reference);

        /// <summary>
        /// Gets action description having specified action reference
        /// </summary>
        /// <param name="reference">Reference to an action</param>
        /// <param name="user">Reference to an application requested an action</param>
        /// <returns>Action</returns>
        IAction GetAction(IActionReference reference, IApplicationReference user);

        /// <summary>
        /// Gets message description having specified message reference
        /// </summary>
        /// <param name="reference">Reference to a message</param>
        /// <param name="user">Reference to an application requested a message</param>
        /// <returns>Message</returns>
        IMessage GetMessage(IMessageReference reference, IApplicationReference user);

        /// <summary>
        /// Gets enumeration description having specified enumeration reference
        /// </summary>
        /// <param name="reference">Reference to an enumeration</param>
        /// <param name="user">Reference to an application requested an enumeration</param>
        /// <returns>Enumeration</returns>
        IEnumeration GetEnumeration(IEnumerationReference reference, IApplicationReference user);
    }
}
