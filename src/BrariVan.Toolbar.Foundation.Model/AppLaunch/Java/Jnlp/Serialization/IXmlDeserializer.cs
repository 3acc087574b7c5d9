namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp.Serialization
{
	/// <summary>
	/// Marks the XML readers of JNLP parts, so the module can register them all at once.
	/// </summary>
	internal interface IXmlDeserializer
	{
	}
}
