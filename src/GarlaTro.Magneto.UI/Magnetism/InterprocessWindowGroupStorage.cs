/*
 * Keeps the list of window groups in a named memory-mapped file shared between processes,
 * serialized as binary XML: a Root element holding a version Guid followed by a DataContract array
 * of WindowGroupData. Every public operation runs under the shared wait handle's lock. The version
 * works as an optimistic-concurrency token: each Save writes a fresh Guid, and Load and Save
 * remember the Guid last seen in _version. TrySave refuses to write once the stored Guid has moved
 * on, so a caller has to Load again before retrying.
 */
using BrariVan.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using GarlaTro.Infrastructure.Contracts.MemoryMappedFiles;
using GarlaTro.Infrastructure.Contracts.WaitHandles;

namespace GarlaTro.Magneto.UI.Magnetism
{
    internal sealed class InterprocessWindowGroupStorage : IWindowGroupStorage, IDisposable
    {
        private readonly IWaitHandle _waitHandle;
        private readonly IMemoryMappedFile _memoryMappedFile;
        private readonly DataContractSerializer _windowGroupSerializer;
        /// <summary>
        /// Guid of the stored data as last read or written by this instance; it stays Guid.Empty
        /// until the first Load or Save.
        /// </summary>
        private Guid _version;


        public InterprocessWindowGroupStorage(IMemoryMappedFileFactory factory, IWaitHandle waitHandle)
        {
            Guard.ArgumentIsNotNull(factory, "factory");
            Guard.ArgumentIsNotNull(waitHandle, "waitHandle");


            _version = Guid.Empty;
            _windowGroupSerializer = new DataContractSerializer(typeof(WindowGroupData[]));

            // The lock is held while the mapping is opened and initialized. Another process that
            // takes the same lock therefore cannot read the file between its creation and the
            // writing of its empty contents.
            using (waitHandle.BeginLock())
            {
                _waitHandle = waitHandle;
                // Every instance opens the same mapping name, which is what lets instances in
                // different processes share one store.
                _memoryMappedFile = factory.Create("MagnetoWindowGroupStorage", 50000);
                if (_memoryMappedFile.IsNewCreated)
                {
                    InitializeMemoryMappedFile();
                }
            }
        }


        #region IWindowGroupStorage implementation

        public Boolean IsModified
        {
            get
            {
                using (_waitHandle.BeginLock())
                {
                    return GetIsModified();
                }
            }
        }


        /// <summary>
        /// Reading the version and the array through the same reader records which stored version
        /// this instance has now seen. A following TrySave then succeeds unless another writer
        /// saves in between.
        /// </summary>
        public IEnumerable<WindowGroupData> Load()
        {
            using (_waitHandle.BeginLock())
            {
                using (var reader = CreateReader())
                {
                    _version = ReadVersion(reader);
                    return ReadWindowGroupCollection(reader);
                }
            }
        }


        public Boolean TrySave(IEnumerable<WindowGroupData> groups)
        {
            Guard.ArgumentIsNotNull(groups, "groups");

            using (_waitHandle.BeginLock())
            {
                // Another writer has saved since this instance's last Load or Save, so writing now
                // would overwrite its groups; returning false leaves the stored data untouched.
                if (GetIsModified())
                {
                    return false;
                }

                Save(groups);
                return true;
            }
        }

        #endregion

        #region IDisposable implementation

        public void Dispose()
        {
            _waitHandle.Dispose();
            _memoryMappedFile.Dispose();
        }

        #endregion


        private Boolean GetIsModified()
        {
            using (var reader = CreateReader())
            {
                var version = ReadVersion(reader);
                // An empty stored version means nothing has been saved yet, and that counts as
                // unmodified. For example, a fresh file holds Guid.Empty, so the first TrySave
                // succeeds even without a prior Load.
                return (version != Guid.Empty) && (version != _version);
            }
        }

        private void Save(IEnumerable<WindowGroupData> groups)
        {
            using (var writer = CreateWriter())
            {
                // A new Guid for each save lets every other instance detect this write through
                // GetIsModified, while this instance itself stays unmodified.
                _version = Guid.NewGuid();


                WriteVersion(writer, _version);
                WriteWindowGroupCollection(writer, groups);
                CloseRootElement(writer);
            }
        }


        private void InitializeMemoryMappedFile()
        {
            using (var writer = CreateWriter())
            {
                // _version is still Guid.Empty here, so a newly created file starts with an empty
                // version and an empty group array.
                WriteVersion(writer, _version);
                WriteWindowGroupCollection(writer, Enumerable.Empty<WindowGroupData>());
                CloseRootElement(writer);
            }
        }


        private Guid ReadVersion(XmlDictionaryReader reader)
        {
            // Consumes the version element that follows Root. This has to happen before the array
            // is read, because the XML reader only moves forward.
            reader.ReadStartElement();
            var version = reader.ReadContentAsGuid();
            reader.ReadEndElement();


            return version;
        }


        private void WriteVersion(XmlDictionaryWriter writer, Guid version)
        {
            writer.WriteStartElement("version");
            writer.WriteValue(version);
            writer.WriteEndElement();
        }


        private IEnumerable<WindowGroupData> ReadWindowGroupCollection(XmlDictionaryReader reader)
        {
            return (WindowGroupData[])_windowGroupSerializer.ReadObject(reader);
        }


        private void WriteWindowGroupCollection(XmlDictionaryWriter writer,
                                                IEnumerable<WindowGroupData> windowGroups)
        {
            _windowGroupSerializer.WriteObject(writer, windowGroups.ToArray());
        }


        private XmlDictionaryReader CreateReader()
        {
            // Each reader opens a new stream over the mapping and steps into Root, so callers
            // start out positioned at the version element.
            var reader = XmlDictionaryReader.CreateBinaryReader(_memoryMappedFile.OpenStream(), XmlDictionaryReaderQuotas.Max);
            reader.ReadStartElement();
            return reader;
        }


        private XmlDictionaryWriter CreateWriter()
        {
            // Every write produces a whole new document that begins with Root; CloseRootElement
            // ends that element and closes the writer.
            var writer = XmlDictionaryWriter.CreateBinaryWriter(_memoryMappedFile.OpenStream());
            writer.WriteStartElement("Root");
            return writer;
        }


        private void CloseRootElement(XmlDictionaryWriter writer)
        {
            writer.WriteEndElement();
            writer.Close();
        }
    }
}
