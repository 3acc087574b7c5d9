/*
 * Declares a plugin entry point that receives an Autofac container, starts per user, and stops.
 */
using Autofac;

namespace BrariVan.Magneto.Automation.Contracts.Plugin
{
    public interface IAutomationEntryPoint
    {
        void Initialize(IComponentContext container);
        void Start(string userId);
        void Stop();
    }
}
