using System;

namespace BrariVan.Common
{
    /// <summary>
    /// A piece of work that is run later, such as a queued observer call.
    /// </summary>
    public interface IRunnable
    {
        void Run();
    }

    /// <summary>
    /// Runs an action.
    /// </summary>
    public sealed class Procedure : IRunnable
    {
        private readonly Action _action;

        public Procedure(Action action)
        {
            Guard.ArgumentIsNotNull(action, nameof(action));
            _action = action;
        }

        public void Run() => _action();
    }

    /// <summary>
    /// Runs an action with the argument given at creation.
    /// </summary>
    public sealed class Procedure<T> : IRunnable
    {
        private readonly Action<T> _action;
        private readonly T _argument;

        public Procedure(Action<T> action, T argument)
        {
            Guard.ArgumentIsNotNull(action, nameof(action));
            _action = action;
            _argument = argument;
        }

        public void Run() => _action(_argument);
    }

    public static class RunnableExtensions
    {
        /// <summary>
        /// Wraps the runnable so that it equals every other runnable wrapped with an equal key.
        /// </summary>
        public static IRunnable WithKey(IRunnable runnable, object key)
        {
            Guard.ArgumentIsNotNull(runnable, nameof(runnable));
            return new KeyedRunnable(runnable, key);
        }

        private sealed class KeyedRunnable : IRunnable
        {
            private readonly IRunnable _runnable;
            private readonly object _key;

            public KeyedRunnable(IRunnable runnable, object key)
            {
                _runnable = runnable;
                _key = key;
            }

            public void Run() => _runnable.Run();

            public override bool Equals(object obj) => obj is KeyedRunnable other && Equals(other._key, _key);

            public override int GetHashCode() => _key?.GetHashCode() ?? 0;
        }
    }
}
