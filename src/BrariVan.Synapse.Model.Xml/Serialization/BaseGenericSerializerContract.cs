/*
 * Implements the generic serializer interface explicitly, with no behaviour: both Deserialize
 * overloads return null for the reference type T, and both Serialize overloads do nothing. It is
 * excluded from code coverage.
 */
using System.Diagnostics.CodeAnalysis;

namespace BrariVan.Synapse.Model.Xml.Serialization
{
	[ExcludeFromCodeCoverage]
	internal abstract class BaseGenericSerializerContract<T> : IGenericSerializer<T>
	where T : class
	{
		T IGenericSerializer<T>.Deserialize(System.IO.Stream stream)
		{
			return default(T);
		}

		void IGenericSerializer<T>.Serialize( T instance, System.IO.Stream stream )
		{
		}

		T IGenericSerializer<T>.Deserialize(string path)
		{
			return default(T);
		}

		void  IGenericSerializer<T>.Serialize( T instance, string path )
		{
		}
	}
}
