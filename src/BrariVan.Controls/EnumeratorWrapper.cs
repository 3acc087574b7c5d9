using System;
using System.Collections;
using System.Collections.Generic;
using BrariVan.Common;

namespace BrariVan.Controls
{
	/// <summary>
	/// Provides an enumerator wrapper that provides strong typed enumerator rather than 
	/// the object based enumerator.
	/// </summary>
	/// <typeparam name="T">Type to provide enumeration on.</typeparam>
	internal sealed class EnumeratorWrapper<T> : IEnumerator<T>
	{
		#region Variables

		/// <summary>
		/// The wrapper owns this enumerator, and Dispose disposes it.
		/// </summary>
		private readonly IEnumerator _enumerator;

		#endregion

		/// <summary>
		/// Constructs an instance of enumerator wrapper for an enumerator.
		/// </summary>
		/// <param name="enumerator">Enumerator to be encapsulated by this wrapper.</param>
		/// <exception cref="ArgumentNullException">enumerator is null.</exception>
		public EnumeratorWrapper(IEnumerator enumerator)
		{
			enumerator.ArgumentIsNotNull("enumerator");
			this._enumerator = enumerator;
		}

		#region IEnumerator<T> Members

		/// <summary>
		/// Get the current value of the enumerator cast as T.
		/// </summary>
		public T Current
		{
			// For a value-type T, a null current item makes this cast throw. An item of another
			// type throws InvalidCastException.
			get { return (T)this._enumerator.Current; }
		}

		/// <summary>
		/// Moves the enumerator to the next value and returns if it still has a value.
		/// </summary>
		/// <returns>True if the enumerator has a current value.</returns>
		public bool MoveNext()
		{
			return this._enumerator.MoveNext();
		}

		/// <summary>
		/// Disposes the encapsulates enumerator.
		/// </summary>
		public void Dispose()
		{
			// The non-generic IEnumerator does not extend IDisposable, so disposal happens only
			// when the inner enumerator implements it.
			IDisposable disposable = this._enumerator as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}

		#endregion

		#region IEnumerator Members

		public void Reset()
		{
			// Forwarded as is. Enumerators from C# iterator blocks throw NotSupportedException
			// here.
			this._enumerator.Reset();
		}

		object IEnumerator.Current
		{
			get { return this.Current; }
		}

		#endregion
	}
}
