/*
 * One configuration file, given as a name and its content string.
 */
namespace BrariVan.Toolbar.DataAccess.SynapseConfigurationService
{
    public interface ISynapseConfigurationFileDto
    {
        string Name { get; }
        string Content { get; }
    }
}
