namespace BrariVan.Common
{
    /// <summary>Extensions for <see cref="System.IDisposable"/></summary>
    public static class DisposableExtensions
    {
        /// <summary>Disposes of the target if the target is disposable.</summary>
        /// <typeparam name="T">The type of target.</typeparam>
        /// <param name="target">The disposable object to be disposed if disposable. If null, function will return silently not preforming any acton.</param>
        public static void DisposeIfObjectIsDisposable<T>(this T target) where T : class
        {
            if (target == null)
            {
                return;
            }

            // Only instances that implement IDisposable are disposed. Null and other objects are
            // ignored without error.
            var disposable = target as System.IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }
}
