/*
 * Lists dock manager modes, ordered from unspecified through tabbing and docking.
 */
namespace BrariVan.Toolbar.Applications.Contracts.Configuration
{
    public enum DockManagerMode
    { 
        /// <summary>
        /// This is the zero value, so uninitialized settings read as NotSpecified.
        /// </summary>
        NotSpecified,
        Disabled,
        TabbingOnly,
        TabbingAndDocking
    }
}
