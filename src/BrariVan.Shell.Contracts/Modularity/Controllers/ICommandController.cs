/*
 * Adds a single read-only command property to the base controller contract.
 */
namespace BrariVan.Shell.Contracts.Modularity.Controllers
{
    public interface ICommandController : IController
    {
        Common.Commands.IExecuteNotifyCommand Command { get; }
    }
}
