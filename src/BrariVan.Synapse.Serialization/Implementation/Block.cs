using System;

namespace BrariVan.Synapse.Serialization.Implementation
{
	/// <summary>
	/// This class is typically used to control nesting level. 
	/// The main idea is to use it within "using" statement.
	/// </summary>
	internal class Block : IDisposable
	{
		private readonly Action _disposeCallback;
		public Block(Action disposeCallback)
		{
			_disposeCallback = disposeCallback;
		}

		public void Dispose()
		{
			// Runs the callback on every call, so disposing twice undoes the nesting step twice.
			_disposeCallback.Invoke();
		}
	}
}
