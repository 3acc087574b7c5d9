using System;
using System.Windows.Input;

using BrariVan.Common.Helpers;


namespace GarlaTro.UI.Modularity.Controllers
{
	/// <summary>
	/// Object that describes a the <see cref="Key"/> and <see cref="Modifiers"/> being pressed.
	/// </summary>
	public sealed class KeyPressedEventArgs : EventArgs, IEquatable<KeyPressedEventArgs>
	{
		/// <summary>
		/// Equality and hashing use both values, so Ctrl+A and A alone are distinct.
		/// </summary>
		public KeyPressedEventArgs( Key key, ModifierKeys modifiers )
		{
			Key = key;
			Modifiers = modifiers;
		}

		/// <summary>
		/// Gets the <see cref="Key"/> pressed.
		/// </summary>
		public Key Key
		{
			get; private set;
		}

		/// <summary>
		/// Gets the <see cref="ModifierKeys"/> pressed.
		/// </summary>
		public ModifierKeys Modifiers
		{
			get; private set;
		}


		#region IEquatable<KeyPressedEventArgs> Members

		public Boolean Equals( KeyPressedEventArgs other )
		{
			// Null gives false; Equals(object) relies on this for objects of other types.
			return other != null && other.Key == Key && other.Modifiers == Modifiers;
		}
		#endregion


		#region System.Object

		public override Boolean Equals( Object obj )
		{
			return Equals( obj as KeyPressedEventArgs );
		}

		public override Int32 GetHashCode()
		{
			// Must hash the same fields Equals compares so equal instances fall in the same
			// bucket.
			return HashCodeHelper.GetHashCode( Key, Modifiers );
		}

		#endregion
	}
}
