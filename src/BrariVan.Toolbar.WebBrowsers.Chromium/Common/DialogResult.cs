using System.Runtime.Serialization;

namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common
{
    /// <summary>
    /// This enumeration defines values shown by user by clicking on dialog buttons
    /// </summary>
    public enum DialogResult
    {
        /// <summary>
        /// None of the buttons were clicked.
        /// </summary>
        [EnumMember(Value = "None")]
        None = 0,

        /// <summary>
        /// 'OK' has been clicked.
        /// </summary>
        [EnumMember(Value = "Ok")]
        Ok = 1,

        /// <summary>
        /// 'Cancel' has been clicked.
        /// </summary>
        [EnumMember(Value = "Cancel")]
        Cancel = 2,

        /// <summary>
        /// 'Yes' has been clicked.
        /// </summary>
        [EnumMember(Value = "Yes")]
        Yes = 6,

        /// <summary>
        /// 'No' has been clicked.
        /// </summary>
        [EnumMember(Value = "No")]
        No = 7,
    }
}
