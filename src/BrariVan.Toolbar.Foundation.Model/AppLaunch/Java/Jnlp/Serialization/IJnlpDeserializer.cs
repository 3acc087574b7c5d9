using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp.Serialization
{
	/// <summary>
	/// Represents serializer/deserializers for JNLP descriptors https://docs.oracle.com/javase/6/docs/technotes/guides/javaws/developersguide/syntax.html
	/// </summary>
	public interface IJnlpDeserializer
	{
		/// <summary>Converts a JNLP <paramref name="content">content</paramref> to the <see cref="IJnlpDto"/> object model instance.</summary>
		IJnlpDto Deserialize(string content);
	}

	/// <summary>
	/// Tags interface for XML serializers that defines the type that can be serialized.
	/// </summary>
	/// <typeparam name="T">Type that can be serialized.</typeparam>
	[SuppressMessage("Maintainability", "CA1040:Avoid empty interfaces", Justification = "Its empty but it defines type that can be serialized")]
	internal interface IXmlDeserializer<out T> : IXmlDeserializer
	{
		/// <summary>Converts a <paramref name="root">specified</paramref> Xml element into the <typeparamref name="T"/> object model instance.</summary>
		T Deserialize(XElement root);
	}
}
