/*
 * Reads FitToLength by invoking the predicate on every access, so the answer tracks current state.
 */
using System;

namespace BrariVan.Controls.Adorner
{
	internal class LazyLayoutTweaker : ILayoutTweaker
	{
		private readonly Func<bool> _predicate;

		public LazyLayoutTweaker(Func<bool> predicate)
		{
			_predicate = predicate;
		}

		public bool FitToLength
		{
			get { return _predicate.Invoke(); }
		}
	}
}
