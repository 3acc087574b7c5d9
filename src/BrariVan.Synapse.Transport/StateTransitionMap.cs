/*
 * Lists every allowed state change as from-to pairs. MoveNext rejects any pair not found here, and
 * it never looks up a move to the current state.
 */
using System.Collections.Generic;

namespace BrariVan.Synapse.Transport
{
	abstract class StateTransitionMap
	{
		/// <summary>
		/// Closed has no outgoing pair, so it is final, and Faulted can only go to Closing.
		/// Example: Opened to Opening is absent, so an opened object cannot be opened again.
		/// </summary>
		public static readonly IList<KeyValuePair<CommunicationState, CommunicationState>> Map = new List<KeyValuePair<CommunicationState, CommunicationState>>
		{
			new KeyValuePair<CommunicationState, CommunicationState>(CommunicationState.Created, CommunicationState.Opening),
			new KeyValuePair<CommunicationState, CommunicationState>(CommunicationState.Created, CommunicationState.Closing),
			new KeyValuePair<CommunicationState, CommunicationState>(CommunicationState.Created, CommunicationState.Faulted),
			new KeyValuePair<CommunicationState, CommunicationState>(CommunicationState.Opening, CommunicationState.Opened),
			new KeyValuePair<CommunicationState, CommunicationState>(CommunicationState.Opening, CommunicationState.Closing),
			new KeyValuePair<CommunicationState, CommunicationState>(CommunicationState.Opening, CommunicationState.Faulted),
			new KeyValuePair<CommunicationState, CommunicationState>(CommunicationState.Opened, CommunicationState.Closing),
			new KeyValuePair<CommunicationState, CommunicationState>(CommunicationState.Opened, CommunicationState.Faulted),
			new KeyValuePair<CommunicationState, CommunicationState>(CommunicationState.Faulted, CommunicationState.Closing),
			new KeyValuePair<CommunicationState, CommunicationState>(CommunicationState.Closing, CommunicationState.Closed)
		};
	}
}
