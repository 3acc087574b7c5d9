// Stand-in for the Unity 2 container library's helpers (namespace Microsoft.Practices.Unity.Utility).
namespace Microsoft.Practices.Unity.Utility
{
    /// <summary>Two values kept together.</summary>
    public class Pair<TFirst, TSecond>
    {
        public Pair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }

        public TFirst First { get; }

        public TSecond Second { get; }
    }
}
