namespace GarlaTro.Magneto.UI.Magnetism
{
    using System.Collections.Generic;

    /// <summary>
    /// Where the groups are kept for every process that shows grouped windows.
    /// </summary>
    internal interface IWindowGroupStorage
    {
        bool IsModified { get; }

        IEnumerable<WindowGroupData> Load();

        bool TrySave(IEnumerable<WindowGroupData> groups);
    }
}
