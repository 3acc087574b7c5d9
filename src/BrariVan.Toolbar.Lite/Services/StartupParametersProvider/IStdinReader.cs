/*
 * Reads one line of standard input as an awaitable string.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Lite.Services.StartupParametersProvider
{
    public interface IStdinReader
    {
        Task<string> ReadLine();
    }
}
