using System.Runtime.CompilerServices;

// DynamicTypeHelper builds the typed action proxies (for example IFlushEvents1) in this dynamic assembly,
// deriving them from the internal ActionProxyWrapper and StreamingActionProxyWrapper.
[assembly: InternalsVisibleTo("BrariVan.Synapse.Client.DynamicAssembly")]
