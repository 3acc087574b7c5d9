/*
 * Limits a dependency override to a single build. The value is offered only while the container is
 * building TResolvingType itself. For any other build, returning null leaves that dependency to
 * normal resolution.
 */
using Microsoft.Practices.ObjectBuilder2;
using Microsoft.Practices.Unity;
using System;

namespace BrariVan.Common.Unity
{
    internal sealed class ConcreteBuildTypeDependencyOverride<TResolvingType, TDependency> : DependencyOverride<TDependency>
    {
        public ConcreteBuildTypeDependencyOverride(object dependencyValue) : base(dependencyValue) { }

        public override IDependencyResolverPolicy GetResolver(IBuilderContext context, Type dependencyType)
        {
            if (context.OriginalBuildKey.Type == typeof(TResolvingType))
            {
                return base.GetResolver(context, dependencyType);
            }
            return null;
        }
    }
}
