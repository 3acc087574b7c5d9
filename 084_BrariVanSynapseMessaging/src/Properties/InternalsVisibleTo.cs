using System.Runtime.CompilerServices;

// The protocol messages and serializers are internal; the library's tests reach them directly.
[assembly: InternalsVisibleTo("BrariVan.Tests")]
