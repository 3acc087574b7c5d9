/*
 * Creates ServiceHost instances for a service implementation type, backed by the prerequisite
 * repository supplied at construction.
 */
using BrariVan.Common;
using GarlaTro.Contracts;

namespace GarlaTro.Core.Wcf
{
    public class WcfHostFactory : IWcfHostFactory
    {
        private readonly IPrerequisiteRepository _repository;

        public WcfHostFactory(IPrerequisiteRepository repository)
        {
            Guard.ArgumentIsNotNull(repository, "repository");
            _repository = repository;
        }

        public System.ServiceModel.ServiceHost CreateServiceHost<TServiceImpl>()
        {
            // The host is created with an empty base address array, so it starts with no base
            // addresses.
            return new ReactiveWcfHost(_repository, typeof(TServiceImpl), System.Array.Empty<System.Uri>());
        }
    }

    public interface IWcfHostFactory
    {
        System.ServiceModel.ServiceHost CreateServiceHost<TService>();
    }
}
