/*
 * Turns the field values supplied by an intent field reader into the binary form of the given
 * message.
 */
using BrariVan.Toolbar.Opus.Service.Contracts;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Toolbar.Opus.Service.Serialization
{
  internal interface IIntentSerializer
  {
    byte[] Serialize(IMessageReference messageReference, IIntentFieldReader intentFieldReader);
  }
}
