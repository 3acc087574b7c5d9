using Microsoft.Practices.ObjectBuilder2;

namespace BrariVan.Common.Unity
{
    /// <summary>
    /// An object that is given the build context it was built in, once the container has built it
    /// (see <see cref="ContextInjectionUnityBuilderStrategy{T}"/>).
    /// </summary>
    internal interface IContextInjectionTarget
    {
        IBuilderContext Context { set; }
    }
}
