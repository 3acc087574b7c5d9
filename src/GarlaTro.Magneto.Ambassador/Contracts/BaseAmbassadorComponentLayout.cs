/*
 * Abstract serialized record of a component's place in a layout: its key, region, factory, opaque
 * layout text and optional correlation id. Derived types add a visitor hook and a copy method that
 * replaces only the text. The constructor is internal, so only this assembly can derive from the
 * class.
 */
using System;
using System.Runtime.Serialization;
using BrariVan;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Contracts;

namespace GarlaTro.Magneto.Ambassador.Contracts
{
	/// <summary>
	/// KnownType registers the derived layouts, so a field typed as this base class, such as
	/// MissionControlComponentLayout's AmbassadorComponent, deserializes to the right subtype.
	/// </summary>
	[Serializable]
	[DataContract]
	[KnownType(typeof(AmbassadorComponentLayout))]
	[KnownType(typeof(WindowAmbassadorComponentLayout))]
	public abstract class BaseAmbassadorComponentLayout
	{
		[DataMember(Name = "Key", IsRequired = true, Order = 0)]
		private readonly UiKey _componentKey;

		[DataMember(Name = "Region", IsRequired = true, Order = 1)]
		private readonly UiKey _regionKey;

		[DataMember(Name = "Factory", IsRequired = true, Order = 2)]
		private readonly UiKey _factoryKey;

		[DataMember(Name = "Layout", IsRequired = true, Order = 3)]
		private readonly string _componentLayout;

		/// <summary>
		/// Not required, so a payload without CorrelationId still loads and the field keeps its
		/// default.
		/// </summary>
		[DataMember(Name = "CorrelationId", IsRequired = false, Order = 4)]
		private readonly UiKey _correlationId;

		public abstract void Accept(IAmbassadorComponentLayoutVisitor visitor);
		public abstract BaseAmbassadorComponentLayout Create(string componentLayout);

		internal BaseAmbassadorComponentLayout(UiKey componentKey, UiKey regionKey, UiKey factoryKey, string componentLayout, UiKey correlationId)
		{
			// Only the layout text is guarded; the keys may hold any value.
			Guard.ArgumentIsNotNull(componentLayout, "componentLayout");
			_componentKey = componentKey;
			_regionKey = regionKey;
			_factoryKey = factoryKey;
			_componentLayout = componentLayout;
			_correlationId = correlationId;
		}

		public string ComponentLayout
		{
			get { return _componentLayout; }
		}

		public UiKey ComponentKey
		{
			get { return _componentKey; }
		}

		public UiKey RegionKey
		{
			get { return _regionKey; }
		}

		public UiKey FactoryKey
		{
			get { return _factoryKey; }
		}

		public UiKey CorrelationId
		{
			get { return _correlationId; }
		}
	}
}
