/*
 * Reads an XML intents map from a stream, validates it against an XSD schema embedded in the
 * assembly, and deserializes it into the generated IntentsMap classes before IntentsMapConverter
 * turns it into an IIntentsMap. The constructor builds the schema set, reader settings and
 * serializer once, and each Load call reuses them.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Common.Logging;
using BrariVan.Toolbar.Opus.Service.Contracts;
using BrariVan.Toolbar.Opus.Service.Xml.Conversion;
using IntentsMap_Intents = BrariVan.Toolbar.Intents.Service.Xml.IntentsMap.IntentsMap;

namespace BrariVan.Toolbar.Opus.Service.Xml
{
    public sealed class IntentsMapXmlSerializer
    {
        private const string XmlSchemaResource = "BrariVan.Toolbar.Opus.Service.Xml.Schema.IntentsMapSchema.xsd";

        private static readonly ILog Logger = LogManager.GetLogger<IntentsMapXmlSerializer>();

        private readonly XmlSerializer _serializer;
        private readonly XmlReaderSettings _settings;

        public IntentsMapXmlSerializer()
        {
            var schemaSet = new XmlSchemaSet();

            var assembly = Assembly.GetExecutingAssembly();
            // If the resource is absent, construction still succeeds with an empty schema set and
            // only logs an error.
            using (var input = assembly.GetManifestResourceStream(XmlSchemaResource))
            {
                if (input != null)
                {
                    // Because a handler is passed, schema read problems go to it instead of being
                    // thrown.
                    schemaSet.Add(XmlSchema.Read(input, (s, e) => { }));
                }
                else
                {
                    Logger.Error("Failed to load IntentsMap.xsd as embedded resource");
                }
            }

            _settings = new XmlReaderSettings
            {
                Schemas = schemaSet,
                ValidationType = ValidationType.Schema,
                ValidationFlags = XmlSchemaValidationFlags.ReportValidationWarnings | XmlSchemaValidationFlags.ProcessIdentityConstraints
            };
            _serializer = new XmlSerializer(typeof(IntentsMap_Intents));
        }

        public IIntentsMap Load(Stream stream)
        {
            using (var reader = XmlReader.Create(stream, _settings))
            {
                // The serializer pulls through the validating reader, so an invalid document fails
                // here, before conversion.
                var intentsMap = (IntentsMap_Intents)_serializer.Deserialize(reader);
                return IntentsMapConverter.Convert(intentsMap);
            }
        }
    }
}
