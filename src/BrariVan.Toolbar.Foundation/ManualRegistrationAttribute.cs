using System;

namespace BrariVan.Toolbar.Foundation
{
    /// <summary>
    /// Indicates that a given type will not be registered in the DI container using default rules,
    /// it will be manually registered instead.
    /// </summary>
    public class ManualRegistrationAttribute : Attribute
    {
    }
}
