/*
 * Stands in for a load part that can be swapped at any time through Set. It forwards the current
 * part's Loaded events and reports its IsLoaded, or false when no part is set.
 */
namespace GarlaTro.UI.Modularity.ComponentParts
{
	using System;
	using System.Threading;
	using UI.Contracts.Modularity.ComponentParts;
	using UI.Utility;

	public sealed class LoadComponentPartProxy : ILoadComponentPart
	{
		private ILoadComponentPart _part = null;

		public event EventHandler Loaded;

		public bool IsLoaded
		{
			get
			{
				// CompareExchange with null for both arguments only reads the field atomically and
				// never changes it.
				var oldValue = Interlocked.CompareExchange(ref _part, null, null);
				return GetIsLoaded(oldValue);
			}
		}

		public void Set(ILoadComponentPart part)
		{
			var oldValue = Interlocked.Exchange(ref _part, part);
			Unsubscribe(oldValue);
			Subscribe(part);
			var isLoaded = GetIsLoaded(part);

			// A swap raises Loaded only on a move from not loaded to loaded, such as null to a
			// loaded part; swapping one loaded part for another raises nothing.
			if (!GetIsLoaded(oldValue) && isLoaded)
			{
				RaiseLoaded();
			}
		}

		private static bool GetIsLoaded(ILoadComponentPart part)
		{
			return (part != null) && part.IsLoaded;
		}

		private void Subscribe(ILoadComponentPart part)
		{
			if (part != null)
			{
				part.Loaded += OnPartLoaded;
			}
		}

		private void Unsubscribe(ILoadComponentPart part)
		{
			if (part != null)
			{
				part.Loaded -= OnPartLoaded;
			}
		}

		private void OnPartLoaded(object sender, EventArgs e)
		{
			RaiseLoaded();
		}

		private void RaiseLoaded()
		{
			this.RaiseEvent(Loaded, EventArgs.Empty);
		}
	}
}
