/*
 * An immutable pair of a configuration file's name and its content, both required to be non-null.
 */
using BrariVan.Toolbar.DataAccess.SynapseConfigurationService;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.DataAccess.Http.SynapseConfigurationService
{
    internal class SynapseConfigurationFileDto : ISynapseConfigurationFileDto
    {
        public SynapseConfigurationFileDto(string name, string content)
        {
            Argument.RequireNotNull(name, "name");
            Argument.RequireNotNull(content, "content");

            Name = name;
            Content = content;
        }

        public string Name { get; private set; }
        public string Content { get; private set; }
    }
}
