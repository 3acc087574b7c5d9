/*
 * An immutable result pairing a parsed JNLP descriptor with the folder its files were written to
 * and the relative file names of its JAR resources. Values are set once in the constructor.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp
{
    internal class JavaPackage : IJavaPackage
    {
        public JavaPackage(IJnlpDto jnlpDto, string[] downloadedResources, string targetDirectory)
        {
            this.TargetDirectory = targetDirectory;
            this.DownloadedResources = downloadedResources;
            this.JnlpDto = jnlpDto;
        }

        public IJnlpDto JnlpDto { get; private set; }

        public string[] DownloadedResources { get; private set; }

        public string TargetDirectory { get; private set; }
    }
}
