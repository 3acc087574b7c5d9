/*
 * Builds menu command components for containers of menu items, after the base class has checked
 * the request against the rules from CreateRules. CreateComponentAsync first reads the title and
 * hotkey from the metadata into a new component, then runs one shared pipeline of post-create
 * steps on it. That pipeline first runs the permission branch and the linked-factory step in
 * parallel. When permission succeeds, the command, icon and tooltip steps run in parallel; when it
 * fails, the faulted-command step runs instead. The freeze step comes next, and adding the
 * component to its container comes last. A continuation on the background scheduler passes any
 * pipeline exception to the context's exception strategy and then returns the component.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Modularity.ComponentFactories;
using GarlaTro.UI.Modularity.ComponentParts;
using GarlaTro.UI.Modularity.ValidationRules;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.Magneto.UI.Menu.Components
{
    /// <summary>
    /// Represents class for create instance of component menu system
    /// </summary>
    internal sealed class MagnetoMenuCommandComponentFactory : BaseUiComponentFactory
    {
        /// <summary>
        /// Represents TaskSheduler
        /// </summary>
        private readonly TaskScheduler _backgroundTaskScheduler;

        /// <summary>
        /// Represents post create component step for component initialize
        /// </summary>
        private readonly IPostCreateComponentStep _initializeComponentStep;

        /// <summary>
        /// <inheritdoc cref="BaseUiComponentFactory.BaseUiComponentFactory" />
        /// </summary>
        public MagnetoMenuCommandComponentFactory(TaskScheduler backgroundTaskScheduler) : base(CreateRules())
        {
            // The pipeline is built once per factory, and every component this factory creates
            // runs the same step objects.
            _initializeComponentStep = CreateInitializeComponentStep();
            // This scheduler is given only to the continuation in CreateComponentAsync; the steps
            // themselves receive no scheduler here.
            _backgroundTaskScheduler = backgroundTaskScheduler;
        }

        /// <summary>
        /// <inheritdoc cref="BaseUiComponentFactory.CreateComponentAsync" />
        /// </summary>
        protected override Task<IUiComponent> CreateComponentAsync(ComponentContext context)
        {
            // This check runs before the component is built or any step starts, so nothing has
            // been created yet when it is made.
            EnsureUniqueComponent(context);

            //Create menu command component
            IMagnetoMenuCommandComponent component = CreateMagnetoMenuCommandComponent(context);

            // The continuation runs whether the pipeline succeeded or faulted, so failures are
            // dealt with inside it rather than surfacing directly from the returned task.
            return _initializeComponentStep.ExecuteAsync(context, component)
                .ContinueSynchronouslyWith<IUiComponent>(task =>
                {
                    // A faulted pipeline may have stopped partway, for example after the
                    // permission step but before the component was added to its container.
                    if (task.Exception != null)
                    {
                        // If the strategy handles the exception instead of rethrowing, execution
                        // falls through and the partly initialized component is still returned.
                        context.ExceptionStrategy.HandleOrRethrow(task.Exception);
                    }

                    // This is the same instance created before the pipeline started, now returned
                    // as IUiComponent.
                    return component;
                }, _backgroundTaskScheduler);
        }

        /// <summary>
        /// Represents method for create new instance of IMagnetoMenuCommandComponent
        /// </summary>
        private static IMagnetoMenuCommandComponent CreateMagnetoMenuCommandComponent(ComponentContext context)
        {
            // A new reader is made for each call, so a title or hotkey read for one context never
            // carries over to the next. If the metadata has no title or hotkey entry, the matching
            // property stays null.
            var metadataReader = new MagnetoMenuCommandMetadataReader();
            // Accept dispatches each metadata entry to the matching Visit overload. If two title
            // or hotkey entries are present, the one visited last wins because each visit simply
            // overwrites the property.
            context.Metadata.Accept(metadataReader);

            // Order comes from the context position, and the title and gesture come from the
            // reader. These are set in the initializer, before the pipeline and its freeze step
            // run, because the component's setters call ValidateIsFrozen.
            return new MagnetoMenuCommandComponent(context.GetOrCreateComponentKey(), context.RegionKey)
            {
                Order = context.Position,
                Title = metadataReader.Title,
                InputGesture = metadataReader.InputGesture
            };
        }

        /// <summary>
        /// Represents method for create rules of MagnetoMenuCommandComponent attach
        /// </summary>
        private static IEnumerable<IMetadataValidationRule> CreateRules()
        {
            // Four rules are passed to the base constructor: the target region must be a container
            // of IMagnetoMenuItemComponent, the controller must be an IUiCommandController, a
            // command rule applies, and the last rule names the command, tooltip,
            // UI-factory-command and hotkey metadata types.
            return new IMetadataValidationRule[]
                      {
                          new RegionValidationRule<IContainerComponentPart<IMagnetoMenuItemComponent>>(),
                          new ControllerValidationRule<IUiCommandController>(),
                          new CommandValidationRule(),
                          new MetadataValidationRule(typeof(CommandMetadata), typeof(ToolTipMetadata),
                                                     typeof(UiFactoryCommandMetadata), typeof(HotkeyMetadata))
                      };
        }

        /// <summary>
        /// Represents method for create post create component step for creator and initialize component
        /// </summary>
        private static IPostCreateComponentStep CreateInitializeComponentStep()
        {
            //ui factory link
            var linkedUiFactoryComponentPartBuilder = LinkedUiFactoryComponentPartBuilder.Create<IMagnetoMenuCommandComponent>();

            //icon
            var iconBuilderStep = new IconBuilderStep((component, icon) => ((IMagnetoMenuCommandComponent)component).Icon = icon);

            //tooltip
            var tooltipbuilderStep = new ToolTipBuilderStep((context, component, tooltip) => ((IMagnetoMenuCommandComponent)component).ToolTip = tooltip);

            //faulted command
            var faultedCommandComponentPartBuilder = new FaultedCommandComponentPartBuilder();

            //command
            var commandComponentPartBuilder = new CommandComponentPartBuilder();

            //observable permission command
            var commandComponentBuilderStep = ObservablePermissionComponentBuilderStep.Create<IMagnetoMenuCommandComponent>()
                                              .WithFaultedStep(faultedCommandComponentPartBuilder)
                                              .WithSucceededStep(commandComponentPartBuilder);

            //Parallel step
            var parallelAggregatedComponentPartBuilder = new ParallelAggregatedComponentPartBuilder(
                                                                                                    commandComponentBuilderStep,
                                                                                                    iconBuilderStep,
                                                                                                    tooltipbuilderStep
                                                                                                   );

            //permission
            var permissionComponentBuilderStep = PermissionComponentPartBuilder.Create<IMagnetoMenuCommandComponent>()
                                                 .WithSucceededStep(parallelAggregatedComponentPartBuilder)
                                                 .WithFaultedStep(faultedCommandComponentPartBuilder);

            //freeze component
            var freezeComponentPartBuilder = new FreezeComponentPartBuilder();

            //add component to tree
            var addComponentToContainerBuilderStep = new AddComponentToContainerBuilderStep<IMagnetoMenuCommandComponent>();

            //continue step
            return new ContinuousAggregatedComponentPartBuilder(
                                                                 new ParallelAggregatedComponentPartBuilder(
                                                                                                             permissionComponentBuilderStep,
                                                                                                             linkedUiFactoryComponentPartBuilder
                                                                                                            ),
                                                                 freezeComponentPartBuilder,
                                                                 addComponentToContainerBuilderStep
                                                                );
        }

        /// <summary>
        /// Represents a class of reader of menu command component metadata
        /// </summary>
        private sealed class MagnetoMenuCommandMetadataReader : BaseShallowMetadataVisitor
        {
            #region Overrides of BaseShallowMetadataVisitor

            /// <summary>
            /// <inheritdoc cref="BaseShallowMetadataVisitor.Visit(TitleMetadata)"/>
            /// </summary>
            public string Title { get; private set; }

            /// <summary>
            /// <inheritdoc cref="BaseShallowMetadataVisitor.Visit(HotkeyMetadata)"/>
            /// </summary>
            public InputGesture InputGesture { get; private set; }

            /// <summary>
            /// <inheritdoc cref="TitleMetadata"/>
            /// </summary>
            public override void Visit(TitleMetadata metadata)
            {
                // Stores the title unchanged; a null title in the metadata gives a null Title on
                // the component.
                Title = metadata.Title;
            }

            /// <summary>
            /// <inheritdoc cref="HotkeyMetadata"/>
            /// </summary>
            public override void Visit(HotkeyMetadata metadata)
            {
                // Stores the gesture unchanged; without hotkey metadata this method is never
                // called and InputGesture stays null.
                InputGesture = metadata.InputGesture;
            }

            #endregion
        }
    }
}
