using System;

namespace GarlaTro.Metadata.Extract.Tool.Contracts
{
	/// <summary>
	/// <para>Specifies the implementation of <see cref="IApplicationMetadataExtractor"/> to use when extracting metadata
	/// from an assembly.</para>
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class MetadataExtractorAttribute : Attribute
	{
		private readonly Type _metadataExtractorType;

		/// <summary>
		/// <para>Initializes a new intsance of the <see cref="MetadataExtractorAttribute"/> with the specified metadata
		/// extractor type.</para>
		/// </summary>
		/// <param name="metadataExtractorType">The metadata metadata extractor type.</param>
		/// <exception cref="ArgumentException">
		/// <para><paramref name="metadataExtractorType"/> does not implement <see cref="IApplicationMetadataExtractor"/>.</para>
		/// </exception>
		public MetadataExtractorAttribute(Type metadataExtractorType)
		{
			// IsAssignableFrom also accepts interfaces and abstract classes, so a type passing
			// this check may still not be instantiable. A null type fails the check and throws the
			// same ArgumentException.
			if (!typeof(IApplicationMetadataExtractor).IsAssignableFrom(metadataExtractorType))
				throw new ArgumentException("Invalid metadata extractor type.");

			// Stored once here and read-only afterwards, since attribute instances are built from
			// assembly metadata.
			this._metadataExtractorType = metadataExtractorType;
		}

		/// <summary>
		/// <para>Gets the metadata extractor type.</para>
		/// </summary>
		public Type MetadataExtractorType
		{
			get
			{
				return this._metadataExtractorType;
			}
		}
	}
}
