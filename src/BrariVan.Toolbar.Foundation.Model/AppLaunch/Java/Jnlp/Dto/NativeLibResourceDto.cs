/*
 * A nativelib resource: only its href, plus the inherited platform flags.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp.Dto
{
    internal class NativeLibResourceDto : SystemDependentResourceDto, INativeLibResourceDto
    {
        public string Href { get; set; }
    }
}
