namespace BrariVan.Toolbar.Foundation.UI.Properties
{
    /// <summary>
    /// The strings of the foundation UI part that its code reads: dialog titles; {0} is the
    /// application name.
    /// </summary>
    internal static class Resources
    {
        internal static string SystemRequirements_DialogTitle_Warning_Template
        {
            get { return "{0} may not work correctly on this computer"; }
        }

        internal static string SystemRequirements_DialogTitle_Unavailable_Template
        {
            get { return "{0} is unavailable on this computer"; }
        }

        internal static string TermsAndConditions
        {
            get { return "Terms and Conditions"; }
        }
    }
}
