/*
 * Does for the service map's application and action references what MetadataRepositoryNameHelper
 * does for the repository's, reusing its full-name join and CommonNameHelper, so both XML forms
 * spell a reference the same way.
 */
namespace BrariVan.Synapse.Model.Xml.Helpers
{
	using BrariVan.Synapse.Model.References;

	/// <summary>
	/// Converts the service map's references (full name and version) to the model's and back.
	/// </summary>
	public static class ServiceMapNameHelper
	{
		public static IApplicationReference Convert( ServiceMap.ApplicationReference reference )
		{
			return CommonNameHelper.ConvertAny<IApplicationReference>( reference.FullName, reference.Version, ( ns, name ) => new ApplicationReference( ns, name ) );
		}

		public static IActionReference Convert( ServiceMap.ActionReference reference )
		{
			// Unlike message references in the repository helper, null is not passed through;
			// reading FullName from null throws NullReferenceException.
			return CommonNameHelper.ConvertAny<IActionReference>( reference.FullName, reference.Version, ( ns, name ) => new ActionReference( ns, name ) );
		}

		public static ServiceMap.ApplicationReference Convert( IApplicationReference reference )
		{
			return new ServiceMap.ApplicationReference { FullName = MetadataRepositoryNameHelper.FullName( reference ), Version = CommonNameHelper.ConvertVersion( reference.Name.Version ) };
		}

		public static ServiceMap.ActionReference Convert( IActionReference reference )
		{
			return new ServiceMap.ActionReference { FullName = MetadataRepositoryNameHelper.FullName( reference ), Version = CommonNameHelper.ConvertVersion( reference.Name.Version ) };
		}
	}
}
