/*
 * A jar resource from a JNLP file: its href and version, plus the inherited platform flags.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp.Dto
{
    internal class JarResourceDto : SystemDependentResourceDto, IJarResourceDto
    {
        public string Href { get; set; }

        public string Version { get; set; }
    }
}
