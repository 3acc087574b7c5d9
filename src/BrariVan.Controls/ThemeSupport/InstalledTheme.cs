namespace BrariVan.Controls.ThemeSupport
{
    /// <summary>
    /// 有效主题
    /// </summary>
    public enum InstalledTheme
    {
        /// <summary>
        /// 白底黑字主题
        /// </summary>
        Day,

        /// <summary>
        /// 黑底白字主题
        /// </summary>
        Night
    }
}
