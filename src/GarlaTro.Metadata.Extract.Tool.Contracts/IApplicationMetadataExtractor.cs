namespace GarlaTro.Metadata.Extract.Tool.Contracts
{
	/// <summary>
	/// <para>The implementation of the application metadata extractor</para>
	/// </summary>
	public interface IApplicationMetadataExtractor
	{
		/// <summary>
		/// Returns the whole application description for the given configuration path.
		/// </summary>
		ApplicationMetadata Extract(string configurationPath);
	}
}
