/*
 * Declares internal attribute types for the Microsoft.CodeAnalysis and
 * System.Runtime.CompilerServices namespaces.
 */
namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }

}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed partial class RefSafetyRulesAttribute : Attribute
    {
        /// <summary>
        /// The constructor stores its integer argument in Version.
        /// </summary>
        public RefSafetyRulesAttribute(int t)
        {
            this.Version = t;
        }
    }
}
