/*
 * Converts between the text and integer forms of a version and splits a dotted full name into a
 * namespace and a versioned name reference. ConvertAny hands both parts to a caller-supplied
 * factory, so this helper never picks the concrete reference type.
 */
namespace BrariVan.Synapse.Model.Xml.Helpers
{
	using System;
	using System.Globalization;

	using BrariVan.Synapse.Model.References;

	public static class CommonNameHelper
	{
		public static int ConvertVersion( string version )
		{
			return int.Parse( version );
		}

		public static string ConvertVersion( int version )
		{
			return version.ToString( CultureInfo.InvariantCulture );
		}

		/// <summary>
		/// Splits at the last dot: "A.B.Order" with version "3" gives namespace "A.B" and a name
		/// reference of "Order" with version 3. A name with no dot, or with a dot only at position
		/// 0, is rejected. A non-numeric version makes int.Parse throw.
		/// </summary>
		public static TReference ConvertAny<TReference>( string fullName, string version, Func<string, INameReference, TReference> creator )
			where TReference : IStrongReference
		{
			var lastDelimeterPosition = fullName.LastIndexOf( '.' );
			if ( lastDelimeterPosition < 1 || lastDelimeterPosition > fullName.Length - 1 )
			{
				throw new ArgumentException(
					string.Format("FullName {0} does not match format: Namespace.Name.Version", fullName));
			}

			var nameReference = new NameReference( fullName.Substring( lastDelimeterPosition + 1 ), ConvertVersion( version ) );
			var @namespace = fullName.Substring( 0, lastDelimeterPosition );

			return creator( @namespace, nameReference );
		}
	}
}
