/*
 * Gives each built object of type T its build context after construction, through a setter
 * supplied by the caller. CommonUnityContainerExtension uses this to pass providers their original
 * build key.
 */
using Microsoft.Practices.ObjectBuilder2;
using Microsoft.Practices.Unity;
using System;
using System.Diagnostics.CodeAnalysis;

namespace BrariVan.Common.Unity
{
    [ExcludeFromCodeCoverage]
    internal class ContextInjectionUnityBuilderStrategy<T> : BuilderStrategy where T : class
    {
        private readonly Action<T, IBuilderContext> _contextSetter;

        public ContextInjectionUnityBuilderStrategy(Action<T, IBuilderContext> contextSetter)
        {
            Guard.ArgumentIsNotNull(contextSetter, nameof(contextSetter));
            _contextSetter = contextSetter;
        }

        public override void PostBuildUp(IBuilderContext context)
        {
            var originalBuildKeyTypeInstance = context.Existing as T;
            // Objects that are not T, including a null result, are skipped and the setter is not
            // called.
            if (originalBuildKeyTypeInstance == null)
            {
                return;
            }
            _contextSetter(originalBuildKeyTypeInstance, context);

            base.PostBuildUp(context);
        }
    }
}
