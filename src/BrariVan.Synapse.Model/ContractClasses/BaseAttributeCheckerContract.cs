/*
 * Implements both IAttributeChecker.Check overloads, one for a single attribute and one for a
 * params array. Both return false whatever they receive, including null or an empty array.
 */
namespace BrariVan.Synapse.Model.ContractClasses
{
    using BrariVan.Synapse.Model.Attributes;
    using System.Diagnostics.CodeAnalysis;
    [ExcludeFromCodeCoverage]
    internal abstract class BaseAttributeCheckerContract : IAttributeChecker
    {
        bool IAttributeChecker.Check(IActionAttribute attribute)
        {
            return default(bool);
        }

        bool IAttributeChecker.Check(params IActionAttribute[] attributes)
        {
            return default(bool);
        }
    }
}
