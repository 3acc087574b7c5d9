/*
 * Holds the application-desc data of a JNLP file: the main class and the argument list.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp.Dto
{
    internal class ApplicationDescriptionDto : IApplicationDescriptionDto
    {
        public string MainClass { get; set; }
        public string[] Arguments { get; set; }
    }
}
