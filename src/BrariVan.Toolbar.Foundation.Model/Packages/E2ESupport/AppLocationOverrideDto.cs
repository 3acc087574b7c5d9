/*
 * Carries one parsed app location override and decides, through two null-tolerant static checks,
 * whether its path or its command line should be used in place of the app's normal one.
 */
namespace BrariVan.Toolbar.Foundation.Model.Packages.E2ESupport
{
    public class AppLocationOverrideDto
    {
        public string AppKey
        {
            get;
            set;
        }

        public bool HasPath
        {
            get;
            set;
        }

        public string Path
        {
            get;
            set;
        }

        public bool HasCmdLine
        {
            get;
            set;
        }

        public string AppCmdLine
        {
            get;
            set;
        }

        /// <summary>
        /// True only when an override exists, HasPath is set and Path is non-empty; a flag paired
        /// with an empty value counts as no override.
        /// </summary>
        public static bool UseOverridenPath(AppLocationOverrideDto @override)
        {
            return @override != null && @override.HasPath && !string.IsNullOrEmpty(@override.Path);
        }

        public static bool UseOverridenCmdline(AppLocationOverrideDto @override)
        {
            return @override != null && @override.HasCmdLine && !string.IsNullOrEmpty(@override.AppCmdLine);
        }
    }
}
