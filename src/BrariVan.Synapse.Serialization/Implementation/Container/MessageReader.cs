/*
 * Rebuilds field values from a serialized stream into nested data containers, driven by message
 * metadata. PerformRead visits the message's fields in order with a FieldReader. The stream is
 * therefore consumed in the order message.Fields lists them. Nested messages and collections
 * switch the visitor's current target container through a push/pop stack and are added to the
 * parent once they are complete. The caller receives the root container.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.Logging;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.Fields;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Model.Visitors;
using BrariVan.Synapse.Serialization.Container;
using DataTypes = BrariVan.Synapse.Serialization.Container.DataTypes;

namespace BrariVan.Synapse.Serialization.Implementation.Container
{
    internal class MessageReader : IMessageReader
    {
        private static readonly ILog Logger = LogManager.GetLogger<MessageReader>();

        public IDataReadonlyContainer Read(IApplicationReference reference,
                                           IMessage message,
                                           SerializationInfo info,
                                           Stream source,
                                           IMetadataDictionary dictionary)
        {
            // Builds the low-level field reader from the serialization info, stream and
            // dictionary. The other overload takes a reader that has already been built.
            return PerformRead(reference, message, FieldSerializationFactory.GetReader(info, source, dictionary),
                               dictionary);
        }

        public IDataReadonlyContainer Read(IApplicationReference reference,
                                           IMessage message,
                                           IFieldReader reader,
                                           IMetadataDictionary dictionary)
        {
            return PerformRead(reference, message, reader, dictionary);
        }

        private static IDataReadonlyContainer PerformRead(IApplicationReference reference,
                                                          IMessage message,
                                                          IFieldReader serializationReader,
                                                          IMetadataDictionary dictionary)
        {
            Logger.TraceFormat("Begin message read {0}", message);
            try
            {
                // The root container; every top-level field is added here, and nested values end
                // up inside it.
                var dataContainer = new DataContainer();
                // The factory lambda supplies a fresh container for each nested message field.
                var fieldReader = new FieldReader(serializationReader, dataContainer, () => new DataContainer(), dictionary, reference);

                foreach (var field in message.Fields)
                {
                    Logger.TraceFormat("Begin read a field {0}", field);
                    field.Accept(fieldReader);
                    Logger.TraceFormat("End read a field {0}", field);
                }

                return dataContainer;
            }
            catch (Exception e)
            {
                // Logs the failing message and rethrows with throw;, which keeps the original
                // stack trace. No partly filled container is returned.
                Logger.ErrorFormat("Failed to read a message {0}", e, message);
                throw;
            }
        }

        /// <summary>
        /// Its current target is _dataContainer. Each primitive Visit reads one value from the
        /// stream and adds it to that target, keyed by the field.
        /// </summary>
        private class FieldReader : IFieldVisitor
        {
            private readonly IFieldReader _serializationReader;
            private readonly IMetadataDictionary _metadataDictionary;
            private readonly IApplicationReference _reference;
            private readonly Func<IDataContainer> _dataContainerFactory;
            /// <summary>
            /// Holds outer target containers while a nested message or collection is read. It is
            /// only created on the first push, so flat messages never allocate it.
            /// </summary>
            private readonly Lazy<Stack<IDataWriteContainer>> _stack;
            /// <summary>
            /// The current target; PushContainer and PopContainer swap it, and every Add goes into
            /// whichever container is current.
            /// </summary>
            private IDataWriteContainer _dataContainer;

            public FieldReader(IFieldReader serializationReader, IDataWriteContainer container,
                               Func<IDataContainer> containerFactory, IMetadataDictionary metadataDictionary,
                               IApplicationReference applicationReference)
            {
                _dataContainer = container;
                _dataContainerFactory = containerFactory;
                _metadataDictionary = metadataDictionary;
                _reference = applicationReference;
                _serializationReader = serializationReader;
                _stack = new Lazy<Stack<IDataWriteContainer>>(() => new Stack<IDataWriteContainer>(1));
            }

            public void Visit(IBooleanField field)
            {
                var value = _serializationReader.Read(field);
                Logger.TraceFormat("Read a field '{0}' with value '{1}'", field, value);
                _dataContainer.Add(DataTypes.BooleanField, field, value);
            }

            public void Visit(IDoubleField field)
            {
                var value = _serializationReader.Read(field);
                Logger.TraceFormat("Read a field '{0}' with value '{1}'", field, value);
                _dataContainer.Add(DataTypes.DoubleField, field, value);
            }

            public void Visit(IDateTimeField field)
            {
                var value = _serializationReader.Read(field);
                Logger.Trace(handler => handler("Read a field '{0}' with value '{1}'", field, value));
                _dataContainer.Add(DataTypes.DateTimeField, field, value);
            }

            public void Visit(IBlobField field)
            {
                var value = _serializationReader.Read(field);
                Logger.TraceFormat("Read a field '{0}' with '{1}' bytes", field, value.Length);
                _dataContainer.Add(DataTypes.BlobField, field, value);
            }

            public void Visit(IIntegerField field)
            {
                var value = _serializationReader.Read(field);
                Logger.TraceFormat("Read a field '{0}' with value '{1}'", field, value);
                _dataContainer.Add(DataTypes.IntegerField, field, value);
            }

            public void Visit(ILongField field)
            {
                var value = _serializationReader.Read(field);
                Logger.Trace(handler => handler("Read a field '{0}' with value '{1}'", field, value));
                _dataContainer.Add(DataTypes.LongField, field, value);
            }

            public void Visit(IByteField field)
            {
                var value = _serializationReader.Read(field);
                Logger.TraceFormat("Read a field '{0}' with value '{1}'", field, value);
                _dataContainer.Add(DataTypes.ByteField, field, value);
            }

            public void Visit(IStringField field)
            {
                var value = _serializationReader.Read(field);
                Logger.TraceFormat("Read a field '{0}' with value '{1}'", field, value);
                _dataContainer.Add(DataTypes.StringField, field, value);
            }

            public void Visit(IEnumField field)
            {
                var value = _serializationReader.Read(field);
                Logger.TraceFormat("Read a field '{0}' with value '{1}'", field, value);
                _dataContainer.Add(DataTypes.EnumField, field, value);
            }

            public void Visit(IMessageField field)
            {
                // Looks up the nested message definition by the field's message reference and the
                // application reference. Its fields drive the nested read.
                var message = _metadataDictionary.GetMessage(field.Message, _reference);
                var dataContainer = _dataContainerFactory();

                Logger.TraceFormat("Begin read a message field '{0}'", field);
                // From here on, nested fields go into the new container instead of the parent.
                PushContainer(dataContainer);
                // The disposable returned by Read brackets the nested message in the serialization
                // reader, and disposing it closes that scope.
                using (_serializationReader.Read(field))
                {
                    foreach (var fld in message.Fields)
                    {
                        fld.Accept(this);
                    }
                }

                Logger.TraceFormat("End read a message field '{0}'", field);

                // Restores the parent first, so the completed nested container is added to the
                // parent rather than to itself.
                PopContainer();
                _dataContainer.Add(DataTypes.MessageField, field, dataContainer);
            }

            public void Visit(ICollectionField field)
            {
                int itemsCount;

                // Reads the item count before any items. For example, if itemsCount is 3 and the
                // entry is an IIntegerField, the loop makes three Visit(IIntegerField) calls.
                using (_serializationReader.Read(field, out itemsCount))
                {
                    // Typed by the entry field, so each item's Add is checked against the expected
                    // value type.
                    var collectionDataContainer = CollectionContainerFactory.Create(field.Entry);

                    PushContainer(collectionDataContainer);
                    // Each Accept adds one value to the current target, the collection container,
                    // which wraps it in its own DataContainer. A count of 0 still adds an empty
                    // collection.
                    for (var index = 0; index < itemsCount; index++)
                    {
                        field.Entry.Accept(this);
                    }

                    PopContainer();
                    // Runs after PopContainer, so the collection is stored in the enclosing
                    // container under the collection field.
                    _dataContainer.Add(DataTypes.CollectionField, field, collectionDataContainer);

                    Logger.TraceFormat("End read a collection field '{0}'", field);
                }
            }

            private void PushContainer(IDataWriteContainer container)
            {
                Logger.TraceFormat("Push data container");
                // Saves the current target before the swap; each push must be matched by one
                // PopContainer to restore it.
                _stack.Value.Push(_dataContainer);
                _dataContainer = container;
            }

            private void PopContainer()
            {
                Logger.TraceFormat("Pop data container");
                _dataContainer = _stack.Value.Pop();
            }
        }
    }
}
