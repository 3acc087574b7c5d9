/*
 * Double-dispatch target for attribute DTOs: one Visit overload per attribute DTO type, chosen by
 * each object's Accept call.
 */
using System.Xml.Serialization;

namespace BrariVan.Synapse.Model.Xml.MetadataRepository
{
    internal interface IAttributeObjectVisitor
    {
        void Visit(ActionObsoleteAttribute attribute);

        void Visit(ActionTimeoutAttribute attribute);

        void Visit(StreamingActionAttribute attribute);

        void Visit(PrivateNamespaceAttribute attribute);

        void Visit(LaunchBehaviourAttribute attribute);
    }
}
