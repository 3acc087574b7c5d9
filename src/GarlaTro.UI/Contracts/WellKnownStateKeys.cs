/*
 * Pairs each serialized state type with a version number and a Guid, giving callers fixed keys for
 * storing and finding layout and content state. The composite layout keys share one Guid and
 * differ only by version, 1 or 2.
 */
using System;

using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.UI.Contracts.Windows;


namespace GarlaTro.UI.Contracts
{
	public static class WellKnownStateKeys
	{
		public static readonly StateKey<ContentStateContainer>							ContentStateContainerKeyV1 					= new StateKey<ContentStateContainer>( 1, Guid.Parse( "E5F26412-7E4B-41A9-A7BC-574A0BF125CE" ) );
		public static readonly StateKey<ParameterStateContainer>						ParameterStateContainerKeyV1 				= new StateKey<ParameterStateContainer>( 1, Guid.Parse( "0908C130-18D9-415E-B5A5-D1E0B526D4E1" ) );
		public static readonly StateKey<WindowLayout>									WindowLayoutKeyV1 							= new StateKey<WindowLayout>( 1, Guid.Parse( "A5F26412-7E4B-41A9-A7BC-574A5BF125CE" ) );
		public static readonly StateKey<CompositeContentLayoutContainer>				CompositeContentLayoutContainerV1 			= new StateKey<CompositeContentLayoutContainer>( 1, Guid.Parse( "59B6B1A3-04B8-4DAB-B51B-5E1BDDFC5537" ) );
		/// <summary>
		/// Uses the same Guid as CompositeContentLayoutContainerV1, so only the version 2 and the
		/// container type tell the two keys apart.
		/// </summary>
		public static readonly StateKey<CompositeContentLayoutContainerV2>				CompositeContentLayoutContainerV2			= new StateKey<CompositeContentLayoutContainerV2>( 2, Guid.Parse( "59B6B1A3-04B8-4DAB-B51B-5E1BDDFC5537" ) );
	}
}
