namespace BrariVan.Controls.Properties
{
    /// <summary>
    /// The strings of the controls part that its code reads: the standard dialog button texts.
    /// </summary>
    internal static class Resources
    {
        internal static string Dialog_OK
        {
            get { return "OK"; }
        }

        internal static string Dialog_Cancel
        {
            get { return "Cancel"; }
        }

        internal static string Dialog_Yes
        {
            get { return "Yes"; }
        }

        internal static string Dialog_No
        {
            get { return "No"; }
        }
    }
}
