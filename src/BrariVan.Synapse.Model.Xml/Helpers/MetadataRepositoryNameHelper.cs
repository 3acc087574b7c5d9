/*
 * Maps between the repository's references, which hold one full name and a text version, and the
 * model's references, which hold a namespace and a name. Message references pass null through in
 * both directions, because an action's input or output message may be absent. Application and
 * enumeration references are used without a null check.
 */
namespace BrariVan.Synapse.Model.Xml.Helpers
{
	using BrariVan.Synapse.Model.References;

	/// <summary>
	/// Converts the metadata repository's references (full name and version) to the model's and back.
	/// </summary>
	public static class MetadataRepositoryNameHelper
	{
		public static IApplicationReference Convert( MetadataRepository.ApplicationReference reference )
		{
			// ConvertAny receives the full name, the text version and a factory that builds the
			// wanted reference type from the parts it derives.
			return CommonNameHelper.ConvertAny<IApplicationReference>( reference.FullName, reference.Version, ( ns, name ) => new ApplicationReference( ns, name ) );
		}

		public static IMessageReference Convert( MetadataRepository.MessageReference reference )
		{
			return reference == null ? null : CommonNameHelper.ConvertAny<IMessageReference>( reference.FullName, reference.Version, ( ns, name ) => new MessageReference( ns, name ) );
		}

		public static IEnumerationReference Convert( MetadataRepository.EnumerationReference reference )
		{
			return CommonNameHelper.ConvertAny<IEnumerationReference>( reference.FullName, reference.Version, ( ns, name ) => new EnumerationReference( ns, name ) );
		}

		public static MetadataRepository.ApplicationReference Convert( IApplicationReference reference )
		{
			return new MetadataRepository.ApplicationReference { FullName = FullName( reference ), Version = CommonNameHelper.ConvertVersion( reference.Name.Version ) };
		}

		public static MetadataRepository.MessageReference Convert( IMessageReference reference )
		{
			return reference == null ? null : new MetadataRepository.MessageReference { FullName = FullName( reference ), Version = CommonNameHelper.ConvertVersion( reference.Name.Version ) };
		}

		public static MetadataRepository.EnumerationReference Convert( IEnumerationReference reference )
		{
			return new MetadataRepository.EnumerationReference { FullName = FullName( reference ), Version = CommonNameHelper.ConvertVersion( reference.Name.Version ) };
		}

		/// <summary>
		/// Joins the namespace and the name with a dot, so namespace A.B and name C give A.B.C;
		/// ServiceMapNameHelper calls this too.
		/// </summary>
		internal static string FullName( IStrongReference reference )
		{
			return reference.Namespace + "." + reference.Name.Name;
		}
	}
}
