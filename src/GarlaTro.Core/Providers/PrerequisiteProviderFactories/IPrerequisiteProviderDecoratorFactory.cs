/*
 * Creates provider decorators for a created instance, for a creation error, or as a proxy for a
 * prerequisite.
 */
using System;

namespace GarlaTro.Core.Providers.PrerequisiteProviderFactories
{
    internal interface IPrerequisiteProviderDecoratorFactory
    {
        IPrerequisiteProviderDecorator Create(IPrerequisiteProviderContext context, object instance);

        IPrerequisiteProviderDecorator CreateFaulted(Exception error);
        IPrerequisiteProviderDecoratorProxy CreateProxy(Contracts.Prerequisites.BasePrerequisite prerequisite);        
    }
}
