using System;

namespace BrariVan.Toolbar.Foundation
{
    /// <summary>
    /// Use this attribute at the assembly level to ensure that your assembly reference the specified assembly.
    /// </summary>
    /// <remarks>Use this to avoid MSBuild deleting "back reference" assemblies (i.e. those you have a link in your project
    /// but never use it in your code) and preserve the assembly structure that Autobahn.NG expects to be.</remarks>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class ForceAssemblyReference : Attribute
    {
        /// <summary>
        /// The constructor only touches the type so that the typeof reference is compiled into the
        /// assembly metadata; it has no runtime effect.
        /// </summary>
        public ForceAssemblyReference(Type forcedType)
        {
            Action<Type> _ = type => { return; };
            _.Invoke(forcedType);
        }
    }
}
