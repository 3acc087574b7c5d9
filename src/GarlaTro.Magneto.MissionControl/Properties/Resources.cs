using System.IO;

namespace GarlaTro.Magneto.MissionControl.Properties
{
    /// <summary>
    /// The resources of mission control that its code reads: the Synapse metadata and service
    /// maps of the Ambassador and Toolbar applications, the default brand icon and the splash text.
    /// </summary>
    internal static class Resources
    {
        internal static string AmbassadorServiceMap => ReadText("AmbassadorServiceMap.xml");

        internal static string AmbassadorMetadataRepository => ReadText("AmbassadorMetadataRepository.xml");

        internal static string ToolbarServiceMap => ReadText("ToolbarServiceMap.xml");

        internal static string ToolbarMetadataRepository => ReadText("ToolbarMetadataRepository.xml");

        /// <summary>
        /// PNG shown for an application that brings no icon of its own.
        /// </summary>
        internal static byte[] DefaultBrandIcon
        {
            get
            {
                using (var stream = Open("DefaultBrandIcon.png"))
                using (var buffer = new MemoryStream())
                {
                    stream.CopyTo(buffer);
                    return buffer.ToArray();
                }
            }
        }

        /// <summary>
        /// Splash text; {0} is the window title.
        /// </summary>
        internal static string SplashScreeenInitialStage => "{0} is starting";

        private static string ReadText(string name)
        {
            using (var reader = new StreamReader(Open(name)))
            {
                return reader.ReadToEnd();
            }
        }

        private static Stream Open(string name)
        {
            return typeof(Resources).Assembly.GetManifestResourceStream(typeof(Resources).Namespace + "." + name);
        }
    }
}
