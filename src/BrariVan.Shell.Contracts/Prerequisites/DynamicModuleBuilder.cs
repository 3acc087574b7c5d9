/*
 * Fluent builder for prerequisite metadata whose instance is the given array of module names,
 * handled as a DynamicModulePrerequisite. Callers can add requirements through Requires before
 * calling Build.
 */
using BrariVan.Common;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Builders;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Shell.Contracts.Prerequisites
{
    public sealed class DynamicModuleBuilder : IMetadataBuilder
    {
        private readonly PrerequisiteBuilderWithInstance<string[]> _builder;

        public DynamicModuleBuilder(params string[] moduleNames)
        {
            Guard.ArgumentIsNotNull(moduleNames, "moduleNames");
            // Each name goes through the emptiness guard, which reports it under the moduleNames
            // parameter.
            foreach (string moduleName in moduleNames)
            {
                Guard.ArgumentIsNotEmpty(moduleName, "moduleNames");
            }

            // The factory ignores its argument and always returns the same array captured here.
            _builder = new PrerequisiteBuilder()
                .WithInstance(_ => moduleNames)
                .Handles(new DynamicModulePrerequisite());
        }

        public DynamicModuleBuilder Requires(BasePrerequisiteExpression expression)
        {
            Guard.ArgumentIsNotNull(expression, "expression");

            _builder.Requires(expression);

            // Returning this allows several Requires calls to be chained before Build.
            return this;
        }

        public BaseMetadata Build()
        {
            return _builder.Build();
        }
    }
}
