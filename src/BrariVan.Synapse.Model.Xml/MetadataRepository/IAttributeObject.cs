/*
 * Lets attribute DTOs dispatch themselves to visitors such as AttributeObjectConverter.
 */
namespace BrariVan.Synapse.Model.Xml.MetadataRepository
{
    internal interface IAttributeObject
    {
        void Accept(IAttributeObjectVisitor visitor);
    }
}
