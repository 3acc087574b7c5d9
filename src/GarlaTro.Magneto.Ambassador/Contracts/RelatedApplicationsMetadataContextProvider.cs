/*
 * Supplies a named applicability context for related applications, named by the public ContextName
 * string.
 */
using GarlaTro.Contracts;
using GarlaTro.Contracts.Context;

namespace GarlaTro.Magneto.Ambassador.Contracts
{
	public class RelatedApplicationsMetadataContextProvider : IMetadataContextProvider
	{
		public static readonly string ContextName = "GarlaTro.Magneto.Ambassador.Contracts.RelatedApplications";

		public BaseMetadataContext GetMetadataContext()
		{
			// Builds a new context on every call.
			return new NamedApplicabilityContext(ContextName, true);
		}
	}
}
