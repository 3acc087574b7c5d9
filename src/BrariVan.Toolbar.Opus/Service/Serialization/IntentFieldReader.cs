/*
 * Adapts typed field read calls to an IntentDataReader built from an intent dictionary. Each
 * primitive field is read by name through ReadPrimitive with the matching type. Message and
 * collection fields open nested levels whose disposables the caller must release. Enum fields are
 * read as entry names and turned into numeric values through the metadata dictionary.
 */
using System;
using System.Linq;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.Fields;
using BrariVan.Synapse.Model.References;
using BrariVan.Toolbar.Opus.Service.Contracts;

namespace BrariVan.Toolbar.Opus.Service.Serialization {
    internal class IntentFieldReader : IIntentFieldReader {

        #region ctors

        public IntentFieldReader(IAction action, IMetadataService metadataService, IMessageReference messageReference, IIntentDictionary intentDictionary) {

            // Each dictionary entry becomes a non-iterating parameter. Its first value answers
            // every primitive read, while its whole list stays available to collection reads. An
            // entry with no values throws here.
            var intentData =
                new IntentData(
                    intentDictionary.Select(x => new IntentParameter(x.Key, x.Value, false)));

            _reader = new IntentDataReader(action, messageReference, intentData);

            // The metadata dictionary is captured once here and used for every enum lookup by this
            // reader.
            _metadataDictionary = metadataService.CurrentMetadataDictionary;
        }

        #endregion

        #region Methods
    
        public IDisposable Read(ICollectionField field, out int count) {
            return _reader.ReadCollection(field.Name, out count);
        }

        public IDisposable Read(IMessageField field) {
            return _reader.ReadMessage(field.Message);
        }

        public bool Read(IBooleanField field) {
            return _reader.ReadPrimitive<bool>(field.Name);
        }

        public double Read(IDoubleField field) {
            return _reader.ReadPrimitive<double>(field.Name);
        }

        public DateTime Read(IDateTimeField field) {
            return _reader.ReadPrimitive<DateTime>(field.Name);
        }

        public string Read(IStringField field) {
            return _reader.ReadPrimitive<string>(field.Name);
        }

        public byte Read(IByteField field) {
            return _reader.ReadPrimitive<byte>(field.Name);

        }

        public int Read(IEnumField field) {
            // The intent value arrives as an entry name. For an entry named Open with value 2 this
            // returns 2, and a name with no matching entry throws.
            string enumItemName = _reader.ReadPrimitive<string>(field.Name);

            var entry = _metadataDictionary.GetEnumeration(field.Enumeration, _metadataDictionary.SuperUser)
                                          .Entries.FirstOrDefault(x => x.Name == enumItemName);

            if (entry != null) {

                return entry.Value;
            }

            throw new OpusException(string.Format("Enumeration {0} has no entry with name {1}", field.Enumeration, enumItemName));
        }

        public int Read(IIntegerField field) {
            return _reader.ReadPrimitive<int>(field.Name);
        }

        public long Read(ILongField field) {
            return _reader.ReadPrimitive<long>(field.Name);
        }


        public byte[] Read(IBlobField field) {
            return _reader.ReadPrimitive<byte[]>(field.Name);

        }


        #endregion

        #region Implementation

        private readonly IMetadataDictionary _metadataDictionary;

        private readonly IntentDataReader _reader;

        #endregion
    }

}
