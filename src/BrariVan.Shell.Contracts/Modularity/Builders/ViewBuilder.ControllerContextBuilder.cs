/*
 * Turns the different ways of supplying view content into content prerequisites for the view being
 * built. For delegate forms, a factory instance is built from a clone of ContentBuilder, and that
 * prerequisite's required metadata and provider func are reused. Factory prerequisites with a
 * parameter are converted to an IFactory<IController, object, object> whose delegate casts the
 * controller and parameter back to their real types. The other prerequisite forms go straight to
 * ViewBuilderImplementation, and parameterised forms also record TParam through WithParameterType.
 */
using System;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.Modularity.Builders;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
    public class ViewBuilder<TController, TContext, TBuilder> : BaseViewBuilder<TController, TContext, TBuilder>
        where TController : class, IViewController
    {
        internal ViewBuilder(ViewBuilderImplementation viewBuilderImplementation, GarlaTro.Contracts.Builders.IPrerequisiteProviderMetadataBuilder contentBuilder)
            : base(viewBuilderImplementation, contentBuilder)
        {
        }

        #region Protected methods

        /// <summary>
        /// WithInstance receives the callback context and returns a factory whose delegate casts
        /// that context to TContext and calls viewModelFunc. The cast throws if the context is of
        /// another type, and the clone is configured rather than ContentBuilder itself.
        /// </summary>
        protected void SetContent<TContent>(Func<TContext, TContent> viewModelFunc)
        {
            Guard.ArgumentIsNotNull(viewModelFunc, nameof(viewModelFunc));

            var controllerProviderPrerequisite = ContentBuilder
                .Clone()
                .WithInstance(context => new DelegateFactory<object>(() => viewModelFunc((TContext)context)))
                .Build();

            Func<IPrerequisiteCallbackContext, object> contentFactory = controllerProviderPrerequisite.PrerequisiteProviderFunc;

            // Keeps the built prerequisite's required metadata, so the same dependencies are
            // declared, and casts each provider result to IFactory<object>. By their type
            // arguments, the converter and AppendParameter add an IController argument and then an
            // object argument, neither of which the delegate uses.
            var contentProvider = new FactoryConverterPrerequisite<IController, object>(new FunctionPrerequisite<IFactory<object>>(
                                                                                            controllerProviderPrerequisite.RequiredPrerequisiteMetadata,
                                                                                            context => (IFactory<object>)contentFactory(context)))
                                                                                        .AppendParameter<object>();


            WithContentPrerequisite(contentProvider);
        }

        protected void SetContent<TContent>(Func<TContext, TController, TContent> viewModelFunc)
        {
            Guard.ArgumentIsNotNull(viewModelFunc, nameof(viewModelFunc));

            // Same scheme as the context-only overload, except the factory takes the controller as
            // IController and casts it to TController when creating content.
            var controllerProviderPrerequisite = ContentBuilder
                .Clone()
                .WithInstance(context => new DelegateFactory<IController, object>(
                                  controller => viewModelFunc((TContext)context, (TController)controller)))
                .Build();

            Func<IPrerequisiteCallbackContext, object> contentFactory = controllerProviderPrerequisite.PrerequisiteProviderFunc;

            // Wrapped with the same required metadata, and the converter's type arguments add an
            // object parameter that the delegate does not use.
            var contentProvider = new FactoryConverterPrerequisite<IController, object, object>(new FunctionPrerequisite<IFactory<IController, object>>(
                                                                                                    controllerProviderPrerequisite.RequiredPrerequisiteMetadata,
                                                                                                    context => (IFactory<IController, object>)contentFactory(context)));


            WithContentPrerequisite(contentProvider);
        }

        protected void SetContent<TParam, TContent>(Func<TContext, TController, TParam, TContent> viewModelFunc)
        {
            Guard.ArgumentIsNotNull(viewModelFunc, nameof(viewModelFunc));

            var controllerProviderPrerequisite = ContentBuilder
                .Clone()
                .WithInstance(context => new DelegateFactory<IController, object, object>(
                                  (controller, parameter) => viewModelFunc((TContext)context, (TController)controller, (TParam)parameter)))
                .Build();

            Func<IPrerequisiteCallbackContext, object> contentFactory = controllerProviderPrerequisite.PrerequisiteProviderFunc;

            // The three-argument factory already has the final IFactory<IController, object,
            // object> shape, so it is wrapped without a converter.
            var contentProvider = new FunctionPrerequisite<IFactory<IController, object, object>>(controllerProviderPrerequisite.RequiredPrerequisiteMetadata,
                                                                                                   context => (IFactory<IController, object, object>)contentFactory(context));

            // Parameter values arrive as object and are cast to TParam inside the factory
            // delegate, which throws if the value is of another type.
            WithParameterType(typeof(TParam));
            WithContentPrerequisite(contentProvider);
        }

        protected void SetContent<TContent>(Prerequisite<TContent> contentPrerequisite)
        {
            Guard.ArgumentIsNotNull(contentPrerequisite, nameof(contentPrerequisite));

            // Prerequisites that already yield content or a factory are passed on unconverted.
            ViewBuilderImplementation.SetContent(contentPrerequisite);
        }

        protected void SetContent<TContent>(Prerequisite<IFactory<TContent>> contentPrerequisite)
            where TContent : class
        {
            Guard.ArgumentIsNotNull(contentPrerequisite, nameof(contentPrerequisite));

            ViewBuilderImplementation.SetContent(contentPrerequisite);
        }

        protected void SetContent<TContent>(Prerequisite<IFactory<TController, TContent>> contentPrerequisite)
        {
            Guard.ArgumentIsNotNull(contentPrerequisite, nameof(contentPrerequisite));

            ViewBuilderImplementation.SetContent<TController, TContent>(contentPrerequisite);
        }

        protected void SetContent<TContent, TParam>(Prerequisite<IFactory<TParam, TContent>> contentPrerequisite)
        {
            Guard.ArgumentIsNotNull(contentPrerequisite, nameof(contentPrerequisite));

            // Adapts the resolved factory: the controller argument is discarded and the parameter
            // is cast to TParam before factory.Create is called.
            Prerequisite<IFactory<IController, object, object>> converted = new ConverterPrerequisite<IFactory<TParam, TContent>, IFactory<IController, object, object>>(
                contentPrerequisite,
                factory => new DelegateFactory<IController, object, object>((_, parameter) => factory.Create((TParam)parameter)));

            WithContentPrerequisite(converted);
            WithParameterType(typeof(TParam));
        }

        protected void SetContent<TContent, TParam>(Prerequisite<IFactory<TController, TParam, TContent>> contentPrerequisite)
        {
            Guard.ArgumentIsNotNull(contentPrerequisite, nameof(contentPrerequisite));

            // As above, but both the controller and the parameter are cast back and passed to
            // factory.Create.
            Prerequisite<IFactory<IController, object, object>> converted = new ConverterPrerequisite<IFactory<TController, TParam, TContent>, IFactory<IController, object, object>>(
                contentPrerequisite,
                factory => new DelegateFactory<IController, object, object>((controller, parameter) => factory.Create((TController)controller, (TParam)parameter)));

            WithContentPrerequisite(converted);
            WithParameterType(typeof(TParam));
        }

        #endregion
    }
}
