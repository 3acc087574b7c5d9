/*
 * Holds Synapse server availability as a long that is read and written with Interlocked: 0 means
 * unavailable, 1 available.
 */
using System.Threading;

namespace BrariVan.Toolbar.Synapse.Host
{
	internal class SynapseServerStatusAccessor : ISynapseServerStatus, ISynapseStatusSetter
	{
		private long _availability;

		public SynapseServerStatusAccessor()
		{
			_availability = 0;
		}

		public bool Available => Interlocked.Read(ref _availability) != 0;

		public void SetAvailable( bool available)
		{
			// Only 0 to 1 or 1 to 0 transitions happen; repeating the current value changes
			// nothing.
			if (available)
				Interlocked.CompareExchange(ref _availability, 1, 0);
			else
				Interlocked.CompareExchange(ref _availability, 0, 1);
		}
	}
}
