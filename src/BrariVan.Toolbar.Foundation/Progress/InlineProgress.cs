using System;

namespace BrariVan.Toolbar.Foundation.Progress
{
    /// <summary>
    /// IProgress that calls the handler at once on the reporting thread, unlike
    /// System.Progress, which posts to the synchronization context it was created on.
    /// </summary>
    public class InlineProgress<T> : IProgress<T>
    {
        /// <summary>
        /// A progress that drops every report.
        /// </summary>
        public static InlineProgress<T> NoOp { get; } = new InlineProgress<T>(_ => { });

        private readonly Action<T> _handler;

        public InlineProgress(Action<T> handler)
        {
            _handler = handler;
        }

        public void Report(T value)
        {
            _handler(value);
        }
    }
}
