/*
 * Builds an IViewPartConstructor for one root component and its repository. The constructor wraps
 * a single applicability provider in two decorators once. Each Create call then makes a fresh
 * ViewPartComponentFactory and ViewPartRepository that share those decorators and run background
 * continuations on the task factory's scheduler.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Contracts.Context;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Core.Context;

namespace GarlaTro.UI.Modularity.ViewParts
{
    /// <summary>
    /// Provides an implementation of IFactory<IUiComponent, IUiRepository, IViewPartConstructor>.
    /// </summary>
    internal sealed class ViewPartRepositoryFactory : IFactory<IUiComponent, IUiRepository, IViewPartConstructor>
    {
        /// <summary>
        /// Passed unchanged to every ViewPartComponentFactory that Create builds.
        /// </summary>
        private readonly IPrerequisiteValueProvider<bool> _buildComponentFactoriesTaskProvider;
        private readonly TaskFactory _taskFactory;
        /// <summary>
        /// ViewPartRepository.HandleComponent uses this provider to compute the keys a part is
        /// registered under.
        /// </summary>
        private readonly IApplicabilityDescriptorProvider _viewPartApplicabilityProvider;
        /// <summary>
        /// ViewPartRepository uses this provider to compute the keys it looks up when it gathers
        /// parts for a view.
        /// </summary>
        private readonly IApplicabilityDescriptorProvider _viewApplicabilityProvider;

        public ViewPartRepositoryFactory(IApplicabilityDescriptorProvider applicabilityProvider, IPrerequisiteValueProvider<bool> buildComponentFactoriesTaskProvider, TaskFactory taskFactory)
        {
            // Both decorators share one application-scope context, so they differ only in the
            // RequiredApplicabilityContext added to the view provider.
            var rootContext = new ScopeApplicabilityContext(ApplicabilityLevel.Application, true);
            _viewPartApplicabilityProvider =
                new ApplicabilityDescriptorProviderDecorator(applicabilityProvider,
                                                             new CompositeMetadataContext(rootContext));
            _viewApplicabilityProvider = new ApplicabilityDescriptorProviderDecorator(applicabilityProvider, new CompositeMetadataContext(rootContext, new RequiredApplicabilityContext(true)
            ));
            _buildComponentFactoriesTaskProvider = buildComponentFactoriesTaskProvider;
            _taskFactory = taskFactory;
        }

        /// <summary>
        /// Creates view part instances based on the passed key and metadata.
        /// </summary>
        /// <param name="component">Component instance corresponding to a root of view part hierarchy</param>
        /// <param name="repository">Component repository</param>
        /// <returns>An <see cref="IViewPartConstructor" /> with all matching <see cref="IViewPart" /> instances.</returns>
        public IViewPartConstructor Create(IUiComponent component, IUiRepository repository)
        {
            var viewPartComponentFactory = new ViewPartComponentFactory(repository, _viewApplicabilityProvider, _viewPartApplicabilityProvider, _buildComponentFactoriesTaskProvider, _taskFactory);
            // The task factory's Scheduler becomes the repository's background scheduler, and the
            // repository's GetPartsAsync continuations run on it.
            return new ViewPartRepository(component, viewPartComponentFactory, _viewApplicabilityProvider, _viewPartApplicabilityProvider, _taskFactory.Scheduler);
        }
    }
}
