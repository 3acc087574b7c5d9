using System;

namespace BrariVan.Synapse.Model.Attributes
{
    /// <summary>
    /// Marks an action as streaming; an action without it is point-to-point
    /// </summary>
    public interface IStreamingActionAttribute : IActionAttribute, IEquatable<IStreamingActionAttribute>
    {
    }
}
