/*
 * Before an object is built, this replaces the build key with its unnamed form when the supplied
 * predicate accepts it. The named request is then built from the default registration of the same
 * type.
 */
using Microsoft.Practices.ObjectBuilder2;
using System;

namespace BrariVan.Common.Unity
{
    internal class FilterByNamedTypeBuildKeyBuilderStrategy : BuilderStrategy
    {
        private readonly Predicate<NamedTypeBuildKey> _keyFilter;

        public FilterByNamedTypeBuildKeyBuilderStrategy(Predicate<NamedTypeBuildKey> keyFilter)
        {
            Guard.ArgumentIsNotNull(keyFilter, nameof(keyFilter));
            _keyFilter = keyFilter;
        }

        public override void PreBuildUp(IBuilderContext context)
        {
            if (_keyFilter(context.BuildKey))
            {
                // The original build key keeps the requested name.
                context.BuildKey = new NamedTypeBuildKey(context.BuildKey.Type);
                base.PreBuildUp(context);
            }
        }
    }
}
