/*
 * Concrete layout record for a plain ambassador component. On top of the shared base record it
 * adds visitor dispatch and a copy that swaps only the layout text.
 */
using System;
using System.Runtime.Serialization;
using BrariVan;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Contracts;

namespace GarlaTro.Magneto.Ambassador.Contracts
{
	[Serializable]
	[DataContract(Name = "AmbassadorComponentLayout")]
	public sealed class AmbassadorComponentLayout : BaseAmbassadorComponentLayout
	{
		public AmbassadorComponentLayout(UiKey componentKey, UiKey regionKey, UiKey factoryKey, string componentLayout, UiKey correlationId) 
			: base(componentKey, regionKey, factoryKey, componentLayout, correlationId)
		{ }

		/// <summary>
		/// Calls the Visit overload chosen for this exact type, so a visitor can handle each layout
		/// kind separately; a null visitor is rejected first.
		/// </summary>
		public override void Accept(IAmbassadorComponentLayoutVisitor visitor)
		{
			Guard.ArgumentIsNotNull(visitor, "visitor");
			visitor.Visit(this);
		}

		/// <summary>
		/// Keeps the component, region and factory keys and the correlation id, and replaces only
		/// the text; a null text is rejected.
		/// </summary>
		public override BaseAmbassadorComponentLayout Create(string componentLayout)
		{
			Guard.ArgumentIsNotNull(componentLayout, "componentLayout");
			return new AmbassadorComponentLayout(ComponentKey, RegionKey, FactoryKey, componentLayout, CorrelationId);
		}
	}
}
