using System.IO;
using System.Reflection;

namespace BrariVan.Toolbar.Foundation
{
    /// <summary>
    /// Helps accessing embedded resources.
    /// </summary>
    public static class EmbeddedResourceHelper
    {
        /// <summary>
        /// Gets the specified embedded resource byte array.
        /// </summary>
        /// <param name="resourceFilePath">The embedded resource path, relative to the root assembly.</param>
        /// <param name="adjustPath">if set to <c>false</c> no adjustment to the provided <param name="resourceFilePath"/> will be made, it 
        /// will be used as a full path to an embedded file resource; if it is set to <c>true</c> the path will be appended to the calling assembly
        /// prior to trying to find the resource.</param>
        /// <returns>The embedded resource as byte array.</returns>
        public static byte[] GetFileBytes(string resourceFilePath, bool adjustPath = true)
        {
            // Assembly.GetCallingAssembly must be evaluated inside this public method so it
            // resolves to the caller, not to this library.
            byte[] fileContents;

            // Regarding this warning, see: http://stackoverflow.com/questions/10488251/assembly-getcallingassembly-vs-assembly-getexecutingassembly    
            using (var stream = GetFileStream(resourceFilePath, Assembly.GetCallingAssembly(), adjustPath))
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                fileContents = ms.ToArray();
            }

            return fileContents;
        }

        /// <summary>
        /// Gets the specified embedded resource.
        /// </summary>
        /// <param name="resourceFilePath">The embedded resource path, relative to the root assembly.</param>
        /// <param name="adjustPath">if set to <c>false</c> no adjustment to the provided <param name="resourceFilePath"/> will be made, it 
        /// will be used as a full path to an embedded file resource; if it is set to <c>true</c> the path will be appended to the calling assembly
        /// prior to trying to find the resource.</param>
        /// <returns>The embedded resource as text.</returns>
        public static string GetFileContents(string resourceFilePath, bool adjustPath = true)
        {
            // Regarding this warning, see: http://stackoverflow.com/questions/10488251/assembly-getcallingassembly-vs-assembly-getexecutingassembly    
            using (var stream = GetFileStream(resourceFilePath, Assembly.GetCallingAssembly(), adjustPath))
            {
                // GetFileStream throws when the resource is missing, so a missing resource
                // surfaces as an exception rather than an empty string. The reader is not disposed
                // separately; disposing the stream covers it.
                return stream != null ? new StreamReader(stream).ReadToEnd() : string.Empty;
            }
        }

        /// <summary>
        /// With adjustPath, the name is prefixed with the assembly's simple name; for example,
        /// "Res.x.json" in assembly "A" becomes "A.Res.x.json". Manifest resource names are
        /// case-sensitive.
        /// </summary>
        public static Stream GetFileStream(string resourceFilePath, Assembly asm = null, bool adjustPath = true)
        {
            // When asm is omitted, this resolves to the caller of this method, which differs when
            // the call comes from GetFileBytes or GetFileContents. Those pass their own caller
            // explicitly.
            asm = asm ?? Assembly.GetCallingAssembly();

            var assemblyName = asm.GetName().Name;
            var resourceName = adjustPath ?
                string.Format("{0}.{1}", assemblyName, resourceFilePath) :
                resourceFilePath;
            var stream = asm.GetManifestResourceStream(resourceName);
            if (stream == null)
            {
                throw new System.ArgumentException(string.Format("Resource not found: '{0}'.", resourceName), "resourceFilePath");
            }

            return stream;
        }
    }
}
