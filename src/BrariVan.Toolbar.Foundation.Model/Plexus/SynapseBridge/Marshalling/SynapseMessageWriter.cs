/*
 * Serializes a dictionary-shaped data model into a binary Synapse message by walking the message's
 * field metadata with a visitor. Write wraps the message reference in a synthetic root message
 * field and hands it the whole dictionary. Each Visit method reads the shared _data value and
 * writes one value to the shared BinaryFieldWriter. The message and collection visits reassign
 * _data before descending into nested fields. A missing value falls back to the field's declared
 * default, or else to a zero or empty value for its type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.Fields;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Model.Visitors;
using BrariVan.Synapse.Serialization.Binary;
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Marshalling
{
    /// <summary>
    /// Writes a data model described as dictionary to a Synapse message.
    /// </summary>
    /// <remarks>
    /// The class is not thread-safe, use separate instances from every thread.
    /// </remarks>
    internal sealed class SynapseMessageWriter: IFieldVisitor
    {
        /// <summary>
        /// Its Current dictionary is queried, as SuperUser, to resolve message and enumeration
        /// definitions by name during the walk.
        /// </summary>
        private readonly SynapseMetadataDictionaryProvider _synapseMetadataDictionaryProvider;

        /// <summary>
        /// Replaced with a fresh writer on every Write call; the null! initializer only silences
        /// nullability until then.
        /// </summary>
        private BinaryFieldWriter _writer = null!;

        /// <summary>
        /// Holds the value for the field currently being visited; being dynamic lets each Visit
        /// cast it to its own field type.
        /// </summary>
        private dynamic _data = null!;

        public SynapseMessageWriter(SynapseMetadataDictionaryProvider synapseMetadataDictionaryProvider)
        {
            _synapseMetadataDictionaryProvider = synapseMetadataDictionaryProvider;
        }

        /// <summary>
        /// Writes the data described by dictionary into a byte array that is suitable for sending via Plexus Interop.
        /// </summary>
        public byte[] Write(IMessageReference messageReference, IReadOnlyDictionary<string, object?> data)
        {
            using var memoryStream = new MemoryStream();
            _writer = new BinaryFieldWriter(memoryStream);
            // Only the message reference of this root field is read later, when
            // Visit(IMessageField) looks up its definition; the name and empty description are
            // placeholders.
            var messageField = new MessageField("Root", string.Empty, System.Linq.Enumerable.Empty<BrariVan.Synapse.Model.Attributes.IFieldAttribute>(), messageReference);
            _data = data;
            messageField.Accept(this);
            // Flushing before ToArray ensures bytes the writer still holds are in the stream when
            // the array is taken.
            _writer.Flush();
            return memoryStream.ToArray();
        }

        public void Visit(IBooleanField field)
        {
            // Every scalar visit follows this order: supplied value cast to the field type, then
            // the field's default, then a zero value.
            if (_data != null)
                _writer.Write((bool)_data);
            else if (field.HasDefaultValue)
                _writer.Write(field.DefaultValue);
            else
                _writer.Write(false);
        }

        public void Visit(IDoubleField field)
        {
            if (_data != null)
                _writer.Write((double)_data);
            else if (field.HasDefaultValue)
                _writer.Write(field.DefaultValue);
            else
                _writer.Write(0d);
        }

        public void Visit(IIntegerField field)
        {
            if (_data != null)
                _writer.Write((int)_data);
            else if (field.HasDefaultValue)
                _writer.Write(field.DefaultValue);
            else
                _writer.Write(0);
        }

        public void Visit(ILongField field)
        {
            if (_data != null)
                _writer.Write((long)_data);
            else if (field.HasDefaultValue)
                _writer.Write(field.DefaultValue);
            else
                _writer.Write(0L);
        }

        public void Visit(IByteField field)
        {
            if (_data != null)
                _writer.Write((byte)_data);
            else if (field.HasDefaultValue)
                _writer.Write(field.DefaultValue);
            else
                _writer.Write((byte)0);
        }

        public void Visit(IStringField field)
        {
            if (_data != null)
                _writer.Write((string)_data);
            else if (field.HasDefaultValue)
                _writer.Write(field.DefaultValue);
            else
                _writer.Write((string)null!);
        }

        public void Visit(IEnumField field)
        {
            // Supplied values are 0-based and are shifted up by one, so data 2 is written as 3;
            // the default branch below writes the metadata entry's Value unshifted.
            if (_data != null)
                // translate from 0-based to 1-based index
                _writer.Write((int)_data+1);
            else
            {
                var enumeration = _synapseMetadataDictionaryProvider.Current.GetEnumeration(field.Enumeration, _synapseMetadataDictionaryProvider.Current.SuperUser);
                if (enumeration == null)
                {
                    throw new InvalidOperationException($"Cannot find enum {field.Enumeration} in Synapse metadata. Please check mapping PlexusMessageMap.xml and ensure the enumeration is defined in MetadataRepository.xml.");
                }
                if (field.HasDefaultValue)
                {
                    // A default name matching no entry falls back to the first entry; First throws
                    // if the enumeration has no entries.
                    var enumerationEntry = enumeration.Entries.FirstOrDefault(x => x.Name.Equals(field.DefaultValue)) ?? enumeration.Entries.First();
                    _writer.Write(enumerationEntry.Value);
                }
                else
                {
                    var enumerationEntry = enumeration.Entries.First();
                    _writer.Write(enumerationEntry.Value);
                }
            }
        }

        public void Visit(IMessageField field)
        {
            // A null value, from a missing or null nested key, becomes an empty dictionary so
            // every metadata field is still written with its fallback.
            var data = (IReadOnlyDictionary<string, object?>)_data ?? new Dictionary<string, object?>();
            var message = _synapseMetadataDictionaryProvider.Current.GetMessage(field.Message, _synapseMetadataDictionaryProvider.Current.SuperUser);
            if (message == null)
            {
                throw new InvalidOperationException($"Cannot find message {field.Message} in Synapse metadata. Please check mapping PlexusMessageMap.xml and ensure the message is defined in MetadataRepository.xml.");
            }

            // Fields are written in metadata order, not dictionary order, and dictionary keys with
            // no matching field are ignored.
            foreach (var nestedField in message.Fields)
            {
                // Setting _data before each Accept is what hands the nested value down; after the
                // loop _data keeps the last field's value.
                _data = data.TryGetValue(nestedField.Name, out var nestedData) ? nestedData : null;
                nestedField.Accept(this);
            }
        }

        public void Visit(ICollectionField field)
        {
            if (_data != null)
            {
                var collection = (IReadOnlyCollection<object?>)_data;
                // The callback sets _data to each element and visits the entry field, so every
                // element is encoded by the entry's own rules, including nested messages.
                _writer.WriteCollection(collection, x =>
                {
                    _data = x;
                    field.Entry.Accept(this);
                });
            }
            else
            {
                // A missing collection writes the int 0 in place of the collection.
                _writer.Write(0);
            }
        }

        public void Visit(IDateTimeField field)
        {
            if (_data != null)
                _writer.Write((DateTime)_data);
            else if (field.HasDefaultValue)
                _writer.Write(field.DefaultValue);
            else
                _writer.Write(default(DateTime));
        }

        public void Visit(IBlobField field)
        {
            if (_data != null)
                _writer.Write((byte[])_data);
            else if (field.HasDefaultValue)
                _writer.Write(field.DefaultValue);
            else
                _writer.Write(new byte[] { });
        }
    }
}
