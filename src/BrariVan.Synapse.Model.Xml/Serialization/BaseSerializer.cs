/*
 * Base class for XML serializers that check documents against an XSD schema when they read them. A
 * subclass passes the schema text to the constructor. The constructor loads the schema once and
 * keeps it in reader settings, which every Deserialize call reuses. Serialize writes T straight to
 * XML and does no schema check. The path overloads open or create the file and pass the stream on
 * to the stream overloads.
 */
namespace BrariVan.Synapse.Model.Xml.Serialization
{
	using System.IO;
	using System.Xml;
	using System.Xml.Schema;
	using System.Xml.Serialization;

	public abstract class BaseSerializer<T> : IGenericSerializer<T>
	where T : class
	{
		#region Fields

		private readonly XmlSerializer _serializer;

		private readonly XmlReaderSettings _settings;

		#endregion

		#region Constructors and Destructors

		/// <summary>
		/// Any error or warning raised while the schema loads goes to ValidationEventHandler, so a
		/// faulty schema makes construction throw ModelSerializationException.
		/// </summary>
		protected BaseSerializer(string xsd)
		{
			var schemaSet = new XmlSchemaSet();
			// Read from the string itself, so the encoding named in the schema's declaration
			// plays no part.
			schemaSet.Add(
				XmlSchema.Read( new StringReader( xsd ), ValidationEventHandler ) );

			// No validation handler is attached to these settings, so a schema error in the input
			// stops Deserialize with an exception instead of being logged.
			_settings = new XmlReaderSettings
			{
				Schemas = schemaSet,
				ValidationType = ValidationType.Schema,
				ValidationFlags =
					XmlSchemaValidationFlags.ReportValidationWarnings |
					XmlSchemaValidationFlags.ProcessIdentityConstraints
			};

			_serializer = new XmlSerializer( typeof ( T ) );
		}

		#endregion

		#region Public Methods and Operators

		public T Deserialize( Stream stream )
		{
			using ( var reader = XmlReader.Create( stream, _settings ) )
			{
				return (T)_serializer.Deserialize( reader );
			}
		}

		/// <summary>
		/// The object is written without checking it against the schema, so output that Deserialize
		/// would reject can still be produced.
		/// </summary>
		public void Serialize( T instance, Stream stream )
		{
			_serializer.Serialize( stream, instance );
		}

		public T Deserialize(string path)
		{
			using ( Stream reader = File.OpenRead( path ) )
			{
				return ( Deserialize(reader) );
			}
		}

		/// <summary>
		/// File.Create overwrites any file that already exists at the path.
		/// </summary>
		public void Serialize(T instance, string path)
		{
			using ( FileStream fs = File.Create( path ) )
			{
				Serialize( instance, fs );
				fs.Flush();
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// This is used only while the schema loads, and any event it receives, warnings included,
		/// becomes an exception.
		/// </summary>
		private static void ValidationEventHandler(object sender, ValidationEventArgs args)
		{
			throw new ModelSerializationException("Failed to load ServiceMap schema: " + args.Message);
		}

		#endregion
	}
}
