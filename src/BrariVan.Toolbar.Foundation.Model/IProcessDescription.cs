using System.IO;
using BrariVan.Toolbar.Foundation.Processes;

namespace BrariVan.Toolbar.Foundation.Model
{
    /// <summary>
    /// A started process with its standard input, when that was redirected (null otherwise).
    /// </summary>
    public interface IProcessDescription
    {
        IProcess Process { get; }

        StreamWriter StandardInput { get; }
    }
}
