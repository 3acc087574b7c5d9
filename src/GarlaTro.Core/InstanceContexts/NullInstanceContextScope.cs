/*
 * A single shared scope that never finds a context and clones to itself. CaptureScope returns it
 * when no scope is current on the thread.
 */
using BrariVan.Common;
using GarlaTro.Contracts.InstanceContexts;

namespace GarlaTro.Core.InstanceContexts
{
    internal sealed class NullInstanceContextScope : BaseInstanceContextScope
    {
        /// <summary>
        /// Other code compares against Default by reference, so the constructor is private and only
        /// this one instance exists.
        /// </summary>
        private static readonly NullInstanceContextScope Instance = new NullInstanceContextScope();

        private NullInstanceContextScope()
        {
        }

        public static NullInstanceContextScope Default
        {
            get { return Instance; }
        }

        public override IInstanceContextScope Clone()
        {
            return this;
        }

        public override bool TryGetContext<T>(InstanceContextKey contextKey, out T context)
        {
            context = default(T);
            return false;
        }
    }
}
