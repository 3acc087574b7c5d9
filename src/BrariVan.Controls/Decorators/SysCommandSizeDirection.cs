namespace BrariVan.Controls.Decorators
{
    /// <summary>
    /// The edge or corner of a native resize; the value is added to the size system command
    /// (the Windows WMSZ_* values).
    /// </summary>
    internal enum SysCommandSizeDirection
    {
        Left = 1,
        Right = 2,
        Top = 3,
        TopLeft = 4,
        TopRight = 5,
        Bottom = 6,
        BottomLeft = 7,
        BottomRight = 8
    }
}
