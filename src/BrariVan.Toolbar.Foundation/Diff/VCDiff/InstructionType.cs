namespace BrariVan.Toolbar.Foundation.Diff.VCDiff
{
    /// <summary>
    /// The VCDIFF instruction kinds, with the values of the format's code table (RFC 3284).
    /// </summary>
    internal enum InstructionType : byte
    {
        NoOp = 0,
        Add = 1,
        Run = 2,
        Copy = 3
    }
}
