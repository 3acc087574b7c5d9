using System;

namespace BrariVan.Toolbar.Foundation
{
    /// <summary>
    ///     Provides helper methods for <see cref="IDisposable" />.
    /// </summary>
    public static class DisposableHelper
    {
        /// <summary>
        ///     The bridging extension allows to apply to IDisposable imperative language artifacts
        ///     (like, `using()' statement)
        ///     in functional programming without losing the intention on what to actually release.
        ///     In functional programming, one cannot simply run `Dispose' method, because the method yields no result.
        ///     It is a void function — the most non-functional syntax.
        ///     Using this extension, one can convert a `Dispose()' call into
        ///     a non-void expression returning non-null result (i.e. into IDisposable object).
        /// </summary>
        /// <param name="lazy">
        ///     The lazy object to be converted.
        ///     If this object is still not evaluated at the time of the bridge's disposal,
        ///     the underlying resource is neither created, nor released. 
        ///     If it's been evaluted at the time, the underlying object is disposed upon
        ///     bridge's disposal.
        /// </param>
        public static IDisposable ToDisposable<T>(this Lazy<T> lazy) where T : IDisposable
        {
            // Disposes the wrapped object only when it has already been created, so disposing
            // never forces the lazy factory to run.
            return new ActionDisposable(() => { if (lazy.IsValueCreated) lazy.Value.Dispose(); });
        }
    }
}
