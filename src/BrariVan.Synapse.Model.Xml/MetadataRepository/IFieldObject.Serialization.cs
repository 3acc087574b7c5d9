/*
 * Field DTOs implement Accept so FieldObjectConverter can turn them into model fields.
 */
namespace BrariVan.Synapse.Model.Xml.MetadataRepository
{
    internal interface IFieldObject
    {
        void Accept(Fields.IFieldObjectVisitor visitor);
    }
}
