/*
 * Serializable pairing of one application entry point with the component layouts saved for it,
 * written as EntryPoint then LayoutItems. Neither value is checked. The array is held and returned
 * as the same instance, so a caller's changes to it show through.
 */
using System;
using System.Runtime.Serialization;
using GarlaTro.Magneto.MissionControl.Contracts.Layout;

namespace GarlaTro.Magneto.Ambassador.Contracts
{
	[Serializable]
	[DataContract(Namespace = "GarlaTro")]
	public sealed class ApplicaitonEntryPointLayoutDescriptor
	{
		[DataMember(Name = "EntryPoint", IsRequired = true, Order = 0)]
		private readonly ApplicationEntryPointDescriptor _entryPoint;

		[DataMember(Name = "LayoutItems", IsRequired = true, Order = 1)]
		private readonly MissionControlComponentLayout[] _layoutItems;

		public ApplicaitonEntryPointLayoutDescriptor(ApplicationEntryPointDescriptor entryPoint, MissionControlComponentLayout[] layoutItems)
		{
			_layoutItems = layoutItems;
			_entryPoint = entryPoint;
		}

		public ApplicationEntryPointDescriptor EntryPoint
		{
			get { return _entryPoint; }
		}

		public MissionControlComponentLayout[] LayoutItems
		{
			get { return _layoutItems; }
		}
	}
}
