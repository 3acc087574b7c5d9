/*
 * Gives a component an observable permission taken from its metadata. ProcessAsync reads the
 * permission metadata and has the prerequisite repository turn it into an observable while it
 * runs. Only the assignment to the component's IObservablePermissionComponentPart is scheduled on
 * the task factory. The Create overloads decide whether that part is the component itself or
 * something a supplied function extracts from it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    ///	<summary>
    ///         Represents <see cref="BaseComponentPartBuilder" /> for <see cref="IObservablePermissionComponentPart" />.
    ///     </summary>
    public sealed class ObservablePermissionComponentBuilderStep : BaseComponentPartBuilder
    {
        [SuppressMessage(
             "Microsoft.Design",
             "CA1062:Validate arguments of public methods",
             Justification = "Checked in derived method.")]
        private readonly Func<IUiComponent, IObservablePermissionComponentPart> _factory;

        private ObservablePermissionComponentBuilderStep(Func<IUiComponent, IObservablePermissionComponentPart> factory)
        {
            _factory = factory;
        }

        public static ObservablePermissionComponentBuilderStep Create<TComponent>()
            where TComponent : IUiComponent, IObservablePermissionComponentPart
        {
            // Casts the component itself; a component of another type throws inside the scheduled
            // work and is reported as a failed step.
            return new ObservablePermissionComponentBuilderStep(component => (TComponent) component);
        }

        public static ObservablePermissionComponentBuilderStep Create<TComponent>(Func<TComponent, IObservablePermissionComponentPart> factory)
            where TComponent : IUiComponent
        {
            // Casts the component to TComponent, then lets the caller's function return the part
            // to update.
            return new ObservablePermissionComponentBuilderStep(component => factory((TComponent) component));
        }

        #region Overrides of BaseComponentPartFactory

        ///	<summary>
        ///     	Called by <see cref="BaseComponentPartBuilder.ExecuteAsync" /> when
        ///         processing needs to be done.
        ///     </summary>
        /// <param name="context"> Specifies the <see cref="ComponentContext" /> instance containing the event data. </param>
        ///	<param name="component"> Specifies the <see cref="IUiComponent" />. </param>
        protected override Task<IPostCreateComponentStep> ProcessAsync(ComponentContext context, IUiComponent component)
        {
            var reader = new BrariVan.Shell.Contracts.Modularity.MetadataReaders.PermissionMetadataReader();
            context.Metadata.Accept(reader);

            var taskFactory = GetTaskFactory(context);

            // Obtained before scheduling, so an exception from ObservePermission throws from
            // ProcessAsync itself rather than reaching the catch block below.
            var observablePermission = context.PrerequisiteRepository.ObservePermission(reader.ObservablePermission);

            return taskFactory.StartNew(
                () =>
                {
                    try
                    {
                        // Both the cast inside _factory and the property setter run inside this
                        // try; either failure goes to the exception strategy and yields
                        // FaultedStep unless the strategy rethrows it.
                        _factory(component).ObservablePermission = observablePermission;
                    }
                    catch (Exception ex)
                    {
                        context.ExceptionStrategy.HandleOrRethrow(ex);
                        return FaultedStep;
                    }
                    return SucceededStep;
                });
        }

        #endregion
    }
}
