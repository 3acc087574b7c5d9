/*
 * Shape every autopush event exposes: its Data fields and its descriptor.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush
{
    public interface IAutopushEventDto
    {
        Dictionary<string,object> Data { get; }

        AutopushEventDescriptor EventDescriptor { get; }
    }
}
