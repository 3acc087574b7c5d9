/*
 * Holds one .NET update entry read from the registry: the framework key it was found under, the
 * update's key name, and its package name or description.
 */
namespace BrariVan.Toolbar.Model.Monitoring.ComputerSpec
{
    public struct DotNetUpdateInformation
    {
        /// <summary>
        /// The call to this() zeroes the struct so the auto-property setters may be used inside the
        /// constructor.
        /// </summary>
        public DotNetUpdateInformation(string frameworkDescription, string name, string description)
            : this()
        {
            FrameworkDescription = frameworkDescription;
            Name = name;
            Description = description;
        }

        public string FrameworkDescription { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
    }
}
