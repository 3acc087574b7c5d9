using System.Reflection;

[assembly: AssemblyVersion("2024.4.2.8189")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("BrariVan.Tests")]
