/*
 * Declares one asynchronous shutdown operation that callers can await.
 */
using System.Threading.Tasks;


namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public interface IMissionControlShutDownService 
    {
        Task Shutdown();
    }
}
