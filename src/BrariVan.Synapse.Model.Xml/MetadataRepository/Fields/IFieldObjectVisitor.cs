/*
 * Double-dispatch target for field DTOs: one Visit overload for each of the eleven field DTO
 * types, reached through IFieldObject.Accept.
 */
namespace BrariVan.Synapse.Model.Xml.MetadataRepository.Fields
{
    internal interface IFieldObjectVisitor
    {
        void Visit(BooleanField field);
        void Visit(IntegerField field);
        void Visit(LongField field);
        void Visit(ByteField field);
        void Visit(BlobField field);
        void Visit(StringField field);
        void Visit(DoubleField field);
        void Visit(DateTimeField field);
        void Visit(MessageField field);
        void Visit(EnumField field);
        void Visit(CollectionField field);
    }
}
