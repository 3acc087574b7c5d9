/*
 * Hands the add-tab service to UI components as they are created: each new component that
 * implements IAddTabServiceConsumer gets the IAddTabService resolved from the prerequisite
 * repository.
 */
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Magneto.UI.Windows;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    internal class AddTabCommandProvider : IUiComponentHandler
    {
        private readonly IPrerequisiteRepository _repository;

        public AddTabCommandProvider(IPrerequisiteRepository repository)
        {
            _repository = repository;
        }

        public Task HandleAsync(IUiComponentHandlerContext context)
        {
            // Components that are not new, or that are not consumers, are left untouched, and the
            // method still returns a finished task.
            if (context.IsNewComponent && context.Component is IAddTabServiceConsumer addTabServiceComponent)
            {
                // The service is resolved again on every qualifying call rather than kept in a
                // field.
                IAddTabService addTabService = _repository.GetValue(new Prerequisite<IAddTabService>());
                addTabServiceComponent.AddTabService = addTabService;
            }
            return BrariVan.Common.Extensions.ThreadingExtensions.TrueTask;
        }
    }
}
