/*
 * Fluent entry point for a view whose controller is TController and whose context is TContext.
 * Each WithContent overload rejects a null argument and passes it to the matching protected
 * SetContent of the base builder. It then returns a ViewBuilderWithContent over the same
 * implementation and content builder. The return types set the order: content is chosen here, and
 * later steps continue on the returned builder.
 */
using System;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.Modularity.Builders;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
    public class ViewBuilder<TController, TContext> : ViewBuilder<TController, TContext, ViewBuilder<TController, TContext>>
        where TController : class, IViewController
    {
        internal ViewBuilder(ViewBuilderImplementation viewBuilderImplementation, GarlaTro.Contracts.Builders.IPrerequisiteProviderMetadataBuilder contentBuilder)
            : base(viewBuilderImplementation, contentBuilder)
        {
        }

        /// <summary>
        /// Returns a builder typed for IResizingViewController that reuses this builder's
        /// ViewBuilderImplementation and ContentBuilder, so settings already made carry over and
        /// both builders share that state.
        /// </summary>
        public ViewBuilder<IResizingViewController, TContext> WithControlledSize()
        {
            return new ViewBuilder<IResizingViewController, TContext>(ViewBuilderImplementation, ContentBuilder);
        }

        /// <summary>
        /// SetContent wraps the delegate in a factory instead of running it here, and the content
        /// is computed from the context alone.
        /// </summary>
        public ViewBuilderWithContent<TContent, TController, TContext> WithContent<TContent>(Func<TContext, TContent> viewModelFunc)
        {
            Guard.ArgumentIsNotNull(viewModelFunc, nameof(viewModelFunc));

            SetContent(viewModelFunc);

            return GetBuilderWithContent<TContent>();
        }

        /// <summary>
        /// Same as the context-only form, except the delegate also receives the controller, cast to
        /// TController when content is created.
        /// </summary>
        public ViewBuilderWithContent<TContent, TController, TContext> WithContent<TContent>(Func<TContext, TController, TContent> viewModelFunc)
        {
            Guard.ArgumentIsNotNull(viewModelFunc, nameof(viewModelFunc));

            SetContent(viewModelFunc);

            return GetBuilderWithContent<TContent>();
        }

        /// <summary>
        /// TParam becomes the view's parameter type, and each parameter value is cast to TParam
        /// when content is created.
        /// </summary>
        public ViewBuilderWithContent<TContent, TController, TContext> WithContent<TParam, TContent>(Func<TContext, TController, TParam, TContent> viewModelFunc)
        {
            Guard.ArgumentIsNotNull(viewModelFunc, nameof(viewModelFunc));

            SetContent(viewModelFunc);

            return GetBuilderWithContent<TContent>();
        }

        public ViewBuilderWithContent<TContent, TController, TContext> WithContent<TContent>(Prerequisite<TContent> contentPrerequisite)
        {
            Guard.ArgumentIsNotNull(contentPrerequisite, nameof(contentPrerequisite));

            SetContent(contentPrerequisite);

            return GetBuilderWithContent<TContent>();
        }

        public ViewBuilderWithContent<TContent, TController, TContext> WithContent<TContent>(Prerequisite<IFactory<TContent>> contentPrerequisite)
            where TContent : class
        {
            Guard.ArgumentIsNotNull(contentPrerequisite, nameof(contentPrerequisite));

            SetContent(contentPrerequisite);

            return GetBuilderWithContent<TContent>();
        }

        public ViewBuilderWithContent<TContent, TController, TContext> WithContent<TContent>(Prerequisite<IFactory<TController, TContent>> contentPrerequisite)
        {
            Guard.ArgumentIsNotNull(contentPrerequisite, nameof(contentPrerequisite));

            // The explicit type argument leaves only single-type-parameter SetContent overloads as
            // candidates, so the call cannot bind to the two-type-parameter factory overload with
            // TController taken as TParam.
            SetContent<TContent>(contentPrerequisite);

            return GetBuilderWithContent<TContent>();
        }

        public ViewBuilderWithContent<TContent, TController, TContext> WithContent<TParam, TContent>(Prerequisite<IFactory<TParam, TContent>> contentPrerequisite)
        {
            Guard.ArgumentIsNotNull(contentPrerequisite, nameof(contentPrerequisite));

            SetContent(contentPrerequisite);

            return GetBuilderWithContent<TContent>();
        }

        public ViewBuilderWithContent<TContent, TController, TContext> WithContent<TParam, TContent>(Prerequisite<IFactory<TController, TParam, TContent>> contentPrerequisite)
            where TContent : class
        {
            Guard.ArgumentIsNotNull(contentPrerequisite, nameof(contentPrerequisite));

            SetContent(contentPrerequisite);

            return GetBuilderWithContent<TContent>();
        }

        /// <summary>
        /// Wraps the same implementation and content builder, so content recorded by SetContent is
        /// visible to the returned builder.
        /// </summary>
        private ViewBuilderWithContent<TContent, TController, TContext> GetBuilderWithContent<TContent>()
        {
            return new ViewBuilderWithContent<TContent, TController, TContext>(ViewBuilderImplementation, ContentBuilder);
        }
    }
}
