using System;
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Common.Unity
{
    /// <summary>
    /// Turns prerequisites into container registrations, run when the returned actions are invoked.
    /// </summary>
    public interface IUnityMetadataRegistrator
    {
        Action[] GetRegistrations(IUnityContainer container, IPrerequisiteRepository repository, IEnumerable<BasePrerequisite> prerequisites);
    }
}
