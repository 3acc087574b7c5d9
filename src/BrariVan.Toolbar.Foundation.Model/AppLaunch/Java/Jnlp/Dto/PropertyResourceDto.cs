/*
 * A property resource: a name and value pair, plus the inherited platform flags.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp.Dto
{
    internal class PropertyResourceDto : SystemDependentResourceDto, IPropertyResourceDto
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
