/*
 * Builds the text a component shows when it is unavailable and hands it to a setter supplied at
 * construction. ProcessAsync picks the text synchronously from metadata, the title part or the
 * component key. It then runs the setter through the builder's task factory. The resulting step is
 * faulted only when the setter throws and the exception strategy does not rethrow.
 */
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using System;
using System.Threading.Tasks;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Modularity.ComponentParts;
using GarlaTro.UI.Placeholders;
using IUiComponent = BrariVan.Shell.Core.Modularity.IUiComponent;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    public sealed class BuildFaultedContentComponentPartBuilder : BaseComponentPartBuilder
    {
        private readonly Action<IUiComponent, Object> _setFaultedContentAction;

        public BuildFaultedContentComponentPartBuilder(Action<IUiComponent, Object> setFaultedContentAction)
        {
            _setFaultedContentAction = setFaultedContentAction;
        }

        /// <summary>
        ///     Deduces the disabled title from one of the following:<br />
        ///     1. Named 'Disabled' state title metadata (passed in as parameter)<br />
        ///     2. The component's title component part<br />
        ///     3. Falls bacl to the component key<br />
        ///     Finally it sets the faulted content property using the action parameter.
        /// </summary>
        public static BuildFaultedContentComponentPartBuilder Create<TComponent>(
            Action<TComponent, Object> setFaultedContentAction) =>
            new BuildFaultedContentComponentPartBuilder((component, content) =>
                                                            setFaultedContentAction((TComponent)component, content));

        protected override Task<IPostCreateComponentStep> ProcessAsync(ComponentContext context,
                                                                       IUiComponent component)
        {
            var unavailableContent = CreateUnavailableContent(context, component);
            // The content travels as StartNew's state argument, so the lambda receives it as an
            // object; the returned task carries the step chosen by SetFaultedContentAction.
            return GetTaskFactory(context)
                   .StartNew(content => SetFaultedContentAction(context, component, content), unavailableContent);
        }

        /// <summary>
        /// Sources are tried in order and the first to give text wins. A non-empty title in the
        /// Disabled state metadata is used as is; otherwise the title part or the component key
        /// gets the unavailable suffix. A null or empty metadata title falls through to the next
        /// source.
        /// </summary>
        private static TextUnavailableContent CreateUnavailableContent(ComponentContext context, IUiComponent component)
        {
            var disabledMetadataReader = new DisabledTitleMetadataReader();
            context.Metadata.Accept(disabledMetadataReader);
            if (!String.IsNullOrEmpty(disabledMetadataReader.Title))
            {
                return TextUnavailableContent.Create(disabledMetadataReader.Title);
            }

            if (component.TryGetController<ITitleComponentPart>(out var controller))
            {
                return TextUnavailableContent.CreateWithUnavailableSuffix(controller);
            }

            return TextUnavailableContent.CreateWithUnavailableSuffix(component.ComponentKey.ToString());
        }

        private IPostCreateComponentStep SetFaultedContentAction(ComponentContext context, IUiComponent component,
                                                                 Object content)
        {
            try
            {
                _setFaultedContentAction(component, content);
            }
            catch (Exception ex)
            {
                context.ExceptionStrategy.HandleOrRethrow(ex);
                return FaultedStep;
            }

            return SucceededStep;
        }

        /// <summary>
        /// Collects a title only while inside ComponentStateMetadata whose key is the Disabled
        /// state, so titles elsewhere are ignored; if that state holds several titles, the last one
        /// visited wins.
        /// </summary>
        private sealed class DisabledTitleMetadataReader : BaseShallowMetadataVisitor
        {
            private bool _isInDisabledComponentStateMetadata;
            public string Title { get; private set; }

            public override void Visit(TitleMetadata metadata)
            {
                if (_isInDisabledComponentStateMetadata)
                {
                    Title = metadata.Title;
                }
            }

            public override bool VisitEnter(ComponentStateMetadata metadata)
            {
                if (metadata.StateKey == WellKnownComponentStates.Disabled)
                {
                    _isInDisabledComponentStateMetadata = true;
                    return true;
                }

                return false;
            }

            public override void VisitLeave(ComponentStateMetadata metadata)
            {
                // Cleared unconditionally, so a title is kept only between entering and leaving
                // the Disabled state.
                _isInDisabledComponentStateMetadata = false;
            }
        }
    }
}
