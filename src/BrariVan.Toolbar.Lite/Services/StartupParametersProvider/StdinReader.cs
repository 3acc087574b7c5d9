/*
 * Reads one line from standard input asynchronously through Console.In.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Lite.Services.StartupParametersProvider
{
    public class StdinReader : IStdinReader
    {
        public Task<string> ReadLine()
        {
            return System.Console.In.ReadLineAsync();
        }
    }
}
