/*
 * Reads typed values for message fields, with one overload per field kind. Collection and nested
 * message reads return an IDisposable instead of a value, and collection reads also report an item
 * count through count.
 */
using System;
using System.Diagnostics.Contracts;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.Fields;

namespace BrariVan.Toolbar.Opus.Service.Contracts
{
  public interface IIntentFieldReader
  {
    IDisposable Read(ICollectionField field, out int count);
    IDisposable Read(IMessageField field);
    bool Read(IBooleanField field);
    double Read(IDoubleField field);
    DateTime Read(IDateTimeField field);
    string Read(IStringField field);
    byte Read(IByteField field);
    int Read(IEnumField field);
    int Read(IIntegerField field);
    long Read(ILongField field);
    byte[] Read(IBlobField field);
  }
}
