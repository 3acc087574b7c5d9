using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Processes
{
    /// <summary>
    /// Provides generic way to create subprocess and wait for it, assuming that there is listnere of WaitForInitialize from contracts
    /// </summary>
    public interface ISubProcessCreator
    {
        /// <summary>
        /// Using toolbar cli with some env addition to produce handler argument and add listeners for it. After that waits for initialization through contracts.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="args"></param>
        /// <param name="environmentVariables">In case to send out some additional data to the consumer.</param>
        /// <returns></returns>
        Task<IProcess> CreateAndWaitForInitialize(string path, string args, IDictionary<string, string> environmentVariables = null);

        /// <summary>
        /// Using processFactory for consumer to provide own start process function.
        /// </summary>
        /// <param name="processFactory"></param>
        /// <returns></returns>
        Task<IProcess> CreateAndWaitForInitialize(System.Func<string, Task<IProcess>> processFactory);
    }
}
