/*
 * Base for resources that receive Windows, x86 and x64 fit flags from their enclosing resources
 * element.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp.Dto
{
    public abstract class SystemDependentResourceDto : ISystemDependentResourceDto
    {
        public bool SuitsWindows { get; set; }
        public bool SuitsX86 { get; set; }
        public bool SuitsX64 { get; set; }
    }
}
