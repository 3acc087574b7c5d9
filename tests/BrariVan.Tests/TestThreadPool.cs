// Mono's thread pool starts with one worker per core and adds more only slowly; the test classes
// run side by side and many of them wait on pool work, so on a two-core machine a test could wait
// longer than its timeout. The pool is widened once, when the test assembly loads.
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace BrariVan.Tests
{
    internal static class TestThreadPool
    {
        [ModuleInitializer]
        internal static void Widen() => ThreadPool.SetMinThreads(64, 64);
    }
}
