/*
 * Serializes the values held in data containers, with message metadata deciding field order and
 * structure. PerformWrite visits the message's fields with a FieldWriter. Each Visit looks up a
 * value in the current container and passes it to the low-level writer. Nested messages and
 * collections push their own containers onto a stack and visit their inner fields, matching the
 * layout MessageReader produces.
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
    internal class MessageWriter : IMessageWriter
    {
        private static readonly ILog Logger = LogManager.GetLogger<MessageWriter>();

        public void Write(IApplicationReference reference, IMessage message, SerializationInfo info, Stream destination,
                          IMetadataDictionary dictionary, IDataReadonlyContainer container)
        {
            // The writer is created here, so this overload also flushes it. The overload that
            // takes an IFieldWriter leaves flushing to the caller.
            var writer = FieldSerializationFactory.GetWriter(info, destination, dictionary);
            PerformWrite(reference, message, writer, dictionary, container);

            // Reached only after every field was written; if the write throws, the exception
            // propagates before Flush.
            writer.Flush();
        }

        public void Write(IApplicationReference reference, IMessage message, IFieldWriter writer,
                          IMetadataDictionary dictionary, IDataReadonlyContainer container)
        {
            PerformWrite(reference, message, writer, dictionary, container);
        }

        private static void PerformWrite(IApplicationReference reference, IMessage message, IFieldWriter writer,
                                         IMetadataDictionary dictionary, IDataReadonlyContainer container)
        {
            Logger.TraceFormat("Begin message write {0}", message);

            try
            {
                var fieldWriter = new FieldWriter(writer, container, dictionary, reference);
                foreach (var field in message.Fields)
                {
                    Logger.TraceFormat("Begin write a field {0}", field);
                    field.Accept(fieldWriter);
                    Logger.TraceFormat("End write a field {0}", field);
                }
            }
            catch (Exception e)
            {
                // Logs the failing message and rethrows with the original stack trace; nothing
                // after the try block runs.
                Logger.ErrorFormat("Failed to write a message {0}", e, message);
                throw;
            }

            Logger.TraceFormat("End message writer {0}", message);
        }

        /// <summary>
        /// Mirror of the reader's visitor. _dataContainer is the container that values are looked
        /// up in, and _stack holds the outer containers during nested writes.
        /// </summary>
        private class FieldWriter : IFieldVisitor
        {
            private readonly IFieldWriter _serializationWriter;
            private readonly IMetadataDictionary _metadataDictionary;
            private readonly IApplicationReference _applicationReference;
            /// <summary>
            /// Created on first push only, so messages with no nested message or collection fields
            /// never allocate it.
            /// </summary>
            private readonly Lazy<Stack<IDataReadonlyContainer>> _stack;
            private IDataReadonlyContainer _dataContainer;

            public FieldWriter(IFieldWriter serializationWriter, IDataReadonlyContainer dataContainer,
                               IMetadataDictionary metadataDictionary,
                               IApplicationReference applicationReference)
            {
                _serializationWriter = serializationWriter;
                _dataContainer = dataContainer;
                _metadataDictionary = metadataDictionary;
                _applicationReference = applicationReference;
                _stack = new Lazy<Stack<IDataReadonlyContainer>>(() => new Stack<IDataReadonlyContainer>(1));
            }

            public void Visit(IBooleanField field)
            {
                // A value is looked up by field; with DataContainer, a missing field throws
                // ArgumentException and stops the whole write.
                var value = _dataContainer.Get(DataTypes.BooleanField, field);

                Logger.TraceFormat("Write field '{0}' with value '{1}'", field, value);
                _serializationWriter.Write(field, value);
            }

            public void Visit(IDoubleField field)
            {
                var value = _dataContainer.Get(DataTypes.DoubleField, field);

                Logger.TraceFormat("Write field '{0}' with value '{1}'", field, value);
                _serializationWriter.Write(field, value);
            }

            public void Visit(IDateTimeField field)
            {
                var value = _dataContainer.Get(DataTypes.DateTimeField, field);
                Logger.Trace(handler => handler("Write field '{0}' with value '{1}'", field, value));

                _serializationWriter.Write(field, value);
            }

            public void Visit(IBlobField field)
            {
                var value = _dataContainer.Get(DataTypes.BlobField, field);
                Logger.Trace(handler => handler("Write field '{0}' with value '{1}'", field, value));

                _serializationWriter.Write(field, value);
            }

            public void Visit(IIntegerField field)
            {
                var value = _dataContainer.Get(DataTypes.IntegerField, field);

                Logger.TraceFormat("Write field '{0}' with value '{1}'", field, value);
                _serializationWriter.Write(field, value);
            }

            public void Visit(ILongField field)
            {
                var value = _dataContainer.Get(DataTypes.LongField, field);
                Logger.Trace(handler => handler("Write field '{0}' with value '{1}'", field, value));

                _serializationWriter.Write(field, value);
            }

            public void Visit(IByteField field)
            {
                var value = _dataContainer.Get(DataTypes.ByteField, field);

                Logger.TraceFormat("Write field '{0}' with value '{1}'", field, value);
                _serializationWriter.Write(field, value);
            }

            public void Visit(IStringField field)
            {
                var value = _dataContainer.Get(DataTypes.StringField, field);

                Logger.TraceFormat("Write field '{0}' with value '{1}'", field, value);
                _serializationWriter.Write(field, value);
            }

            public void Visit(IEnumField field)
            {
                var value = _dataContainer.Get(DataTypes.EnumField, field);

                Logger.TraceFormat("Write field '{0}' with value '{1}'", field, value);
                _serializationWriter.Write(field, value);
            }

            public void Visit(IMessageField field)
            {
                // Resolves the nested message definition; its field order decides the order of the
                // nested writes.
                var message = _metadataDictionary.GetMessage(field.Message, _applicationReference);
                var dataContainer = _dataContainer.Get(DataTypes.MessageField, field);

                Logger.TraceFormat("Begin write a message field '{0}'", field);
                // Pushes the nested container before the writer scope opens, so nested field
                // lookups read from it.
                PushContainer(dataContainer);
                // Disposing the returned scope closes the nested message in the output.
                using (_serializationWriter.Write(field))
                {
                    foreach (var fld in message.Fields)
                    {
                        fld.Accept(this);
                    }
                }

                Logger.TraceFormat("End write message field '{0}'", field);
                // Restores the parent container so that later sibling fields are looked up in the
                // right place.
                PopContainer();
            }

            public void Visit(ICollectionField field)
            {
                // Each entry is one item's single-value container, as built by
                // CollectionDataContainer.Add.
                var dataContainer = _dataContainer.Get(DataTypes.CollectionField, field).Containers;

                Logger.TraceFormat("Begin write collection field '{0}' with items count '{1}'", field,
                                   dataContainer.Count);
                // The count goes out before the items. For example, 3 item containers write a
                // count of 3 followed by three entry writes; an empty collection writes 0 and
                // nothing else.
                using (_serializationWriter.Write(field, dataContainer.Count))
                {
                    foreach (var container in dataContainer)
                    {
                        // Makes this item's container current, so that visiting the entry field
                        // finds the item's value keyed by that same entry field.
                        PushContainer(container);
                        field.Entry.Accept(this);
                        // Popped after each item so that the next item is pushed onto the same
                        // parent.
                        PopContainer();
                    }
                }

                Logger.TraceFormat("End write a collection field '{0}'", field);
            }

            private void PushContainer(IDataReadonlyContainer container)
            {
                Logger.TraceFormat("Push data container");
                // Saves the current container before switching; PopContainer restores it, so
                // pushes and pops must stay paired.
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
