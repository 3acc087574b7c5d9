/*
 * Holds the version, heap sizes and VM arguments read from a java or j2se resource element.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp.Dto
{
    internal class J2SeResourceDto : IJ2SeResourceDto
    {
        public string Version { get; set; }

        public string InitialHeapSize { get; set; }

        public string MaxHeapSize { get; set; }

        public string JavaVmArgs { get; set; }
    }
}
