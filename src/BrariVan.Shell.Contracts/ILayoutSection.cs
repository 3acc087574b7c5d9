using System.Collections.Generic;

namespace BrariVan.Shell.Contracts
{
    /// <summary>
    ///   Defines a public serializable section of the <see cref="ILayoutManager">preferences</see>.
    /// </summary>
    public interface ILayoutSection
    {
        /// <summary>
        ///   Gets the child section with the specified name
        /// </summary>
        /// <param name="name">name of the child section.</param>
        /// <returns>The child section, or null if the section is not found.</returns>
        ILayoutSection Section(string name);

        /// <summary>
        ///   Gets all child sections with the specified name.
        /// </summary>
        /// <param name="name">name of the sections.</param>
        /// <returns>
        ///   Collection of child sections.
        /// </returns>
        IEnumerable<ILayoutSection> Sections(string name);
        
        /// <summary>
        ///   Adds a child section with the specified name.
        /// </summary>
        /// <param name="name">name of the child section.</param>
        /// <returns>The added child section.</returns>
        ILayoutSection AddSection(string name);

        /// <summary>
        ///   Removes the given <paramref name="section"/>.
        /// </summary>
        /// <param name="section">section to remove.</param>
        /// <returns><value>true</value> if the section was removed successfully.</returns>
        bool RemoveSection(ILayoutSection section);

        /// <summary>
        ///   Gets property value associated with the section.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>
        ///   The property value.
        /// </returns>
        string Metadata(string propertyName);
        
        /// <summary>
        ///   Sets the property value.
        /// </summary>
        /// <param name="propertyName">Name of a property.</param>
        /// <param name="value">Value of the property.</param>
        void Metadata(string propertyName, string value);

        /// <summary>
        ///   Returns a serialized field converted to the requested type.
        /// </summary>
        /// <typeparam name="T">Type of the requested property.</typeparam>
        /// <param name="fieldName">name of the property.</param>
        /// <returns>Property converted to value.</returns>
        T Get<T>(string fieldName) where T : new();

        /// <summary>
        ///   Returns a field specified serialized.
        /// </summary>
        /// <param name="fieldName">Name of the property.</param>
        /// <returns>Property in string form.</returns>
        string Get(string fieldName);

        /// <summary>
        ///   Sets the property using the type specified.
        /// </summary>
        /// <typeparam name="T">Type of the property.</typeparam>
        /// <param name="fieldName">name of the property.</param>
        /// <param name="value">value to be associated with the property.</param>
        void Set<T>(string fieldName, T value);
    }
}
