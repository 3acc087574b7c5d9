/*
 * Links a component to a UI factory named by its command metadata. ProcessAsync scans the metadata
 * for a UiFactoryCommandMetadata and resolves its factory prerequisite through the prerequisite
 * repository. It then hands the resolved IUiFactory to a callback, which the Create overloads
 * build to assign it either to the component or to a part obtained from it. A missing prerequisite
 * yields the faulted step without any lookup. A failed lookup or a throwing callback is passed to
 * the exception strategy and also yields the faulted step.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    public sealed class LinkedUiFactoryComponentPartBuilder : BaseComponentPartBuilder
    {
        /// <summary>
        /// Receives the component and the resolved factory; it is called once per successful lookup
        /// in ProcessAsync, on the task factory chosen by GetTaskFactory.
        /// </summary>
        private readonly Action<IUiComponent, IUiFactory> _callback;

        ///    <summary>
        ///        Creates a new <see cref="LinkedUiFactoryComponentPartBuilder" /> instance.
        ///    </summary>
        ///    <param name="callback">
        ///         Specifies the <see cref="Action" /> used to handle
        ///         the created <see cref="IUiFactory" />.
        ///     </param>
        private LinkedUiFactoryComponentPartBuilder(Action<IUiComponent, IUiFactory> callback)
        {
            _callback = callback;
        }

        ///    <summary>
        ///        Creates a new <see cref="LinkedUiFactoryComponentPartBuilder" /> instance.
        ///    </summary>
        public static LinkedUiFactoryComponentPartBuilder Create<TComponent>() where TComponent : IUiComponent, ILinkedFactoryComponentPart
        {
            // The cast assumes the component is itself the linked part. A component of another
            // type throws InvalidCastException when the callback runs, which ProcessAsync catches
            // and reports.
            return Create(
                (component, factory) =>
                {
                    var instance = (TComponent) component;
                    instance.LinkedComponentFactory = factory;
                });
        }

        ///    <summary>
        ///        Creates a new <see cref="LinkedUiFactoryComponentPartBuilder" /> instance.
        ///    </summary>
        public static LinkedUiFactoryComponentPartBuilder Create<TComponent>(Func<TComponent, ILinkedFactoryComponentPart> callback)
            where TComponent : IUiComponent
        {
            // For components that expose the linked part through a member rather than implementing
            // it. The supplied function picks that part, and its result receives the factory.
            return Create(
                (component, factory) =>
                {
                    var instance = (TComponent) component;
                    callback(instance).LinkedComponentFactory = factory;
                });
        }

        ///    <summary>
        ///        Creates a new <see cref="LinkedUiFactoryComponentPartBuilder" /> instance.
        ///    </summary>
        ///    <param name="callback">
        ///         Specifies the <see cref="Action" /> used to handle
        ///         the created <see cref="IUiFactory" />.
        ///     </param>
        public static LinkedUiFactoryComponentPartBuilder Create(Action<IUiComponent, IUiFactory> callback)
        {
            return new LinkedUiFactoryComponentPartBuilder(callback);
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
            var reader = new LinkedUiFactoryMetadataReader();
            
            context.Metadata.Accept(reader);
            
            // Without a UI factory command there is nothing to link, so the step reports failure
            // rather than success.
            if (reader.UiFactoryPrerequisite == null)
            {
                return FaultedStepTask;
            }
            
            var taskFactory = GetTaskFactory(context);

            return context.PrerequisiteRepository.GetValueAsync(reader.UiFactoryPrerequisite)
                          .ContinueWith(
                               task =>
                               {
                                   try
                                   {
                                       // Reading Result rethrows a failed or cancelled lookup as
                                       // an exception, so such a lookup reaches the catch block
                                       // below and ends as FaultedStep.
                                       var factory = task.Result;
                                       _callback(component, factory);
                                       return SucceededStep;
                                   }
                                   catch (Exception exc)
                                   {
                                       // If the strategy absorbs the error, the step still reports
                                       // failure; if it rethrows, the returned task faults
                                       // instead.
                                       context.ExceptionStrategy.HandleOrRethrow(exc);
                                       return FaultedStep;
                                   }
                               },
                               taskFactory);
        }

        #endregion

        /// <summary>
        /// Looks only at command metadata and ignores every other command kind; with several
        /// factory commands, the last one visited is kept.
        /// </summary>
        private sealed class LinkedUiFactoryMetadataReader : BaseShallowMetadataVisitor
        {
            #region  Properties
            
            public Prerequisite<IUiFactory> UiFactoryPrerequisite { get; private set; }

            #endregion
            
            #region  Methods
            
            /// <inheritdoc />
            public override void Visit(CommandMetadata metadata)
            {
                if (metadata is UiFactoryCommandMetadata instance)
                {
                    UiFactoryPrerequisite = instance.FactoryPrerequisite;
                }
            }
            
            #endregion       
        }
    }
}
