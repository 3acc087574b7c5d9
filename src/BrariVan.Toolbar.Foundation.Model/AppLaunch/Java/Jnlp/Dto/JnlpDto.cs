/*
 * Result of parsing a whole JNLP document: its codebase, every recognised resource and the
 * application description.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp.Dto
{
    internal class JnlpDto : IJnlpDto
    {
        public IResourceDto[] Resources { get; set; }

        public string Codebase { get; set; }

        public IApplicationDescriptionDto ApplicationDescription { get; set; }
    }
}
