using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("BrariVan.Tests")]
