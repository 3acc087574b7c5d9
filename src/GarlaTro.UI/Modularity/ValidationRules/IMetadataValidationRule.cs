/*
 * Metadata rule with a boolean Check and a void Validate over a component context.
 */
namespace GarlaTro.UI.Modularity.ValidationRules
{
    public interface IMetadataValidationRule
    {
        bool Check(ComponentContext context);
        void Validate(ComponentContext context);
    }
}
