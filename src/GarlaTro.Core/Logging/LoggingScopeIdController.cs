/*
 * Keeps a per-thread stack of logging scope IDs and hands out new IDs from one counter shared by
 * all threads. Each thread's stack starts with -1, so CurrentScopeId reads -1 outside any scope
 * and EndScope refuses to remove that base entry.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace GarlaTro.Core.Logging
{

    internal sealed class LoggingScopeIdController : ILoggingScopeIdController
    {

        public int CurrentScopeId
        {
            get
            {
                return _scopeThreadLocal.Value.Peek();
            }
        }

        public LoggingScopeIdController()
        {
        }

        public void BeginScope(int scopeId)
        {
            _scopeThreadLocal.Value.Push(scopeId);
        }

        public int EndScope()
        {
            var stack = _scopeThreadLocal.Value;

            // A count of one means only the base -1 is left, so there is no scope to end.
            if (stack.Count == 1)
            {
                throw new InvalidOperationException(@"There is no logging scope ID to revert.");
            }

            return stack.Pop();
        }

        public int GenerateScopeId()
        {
            // IDs start at 1 and increase across all threads; the atomic increment keeps them
            // distinct when threads call at the same time.
            return Interlocked.Increment(ref _nextScopeId);
        }

        private static Stack<int> CreateScopeIdStack()
        {
            var stack = new Stack<int>();

            stack.Push(-1);

            return stack;
        }

        private readonly ThreadLocal<Stack<int>> _scopeThreadLocal = new ThreadLocal<Stack<int>>(CreateScopeIdStack);
        private int _nextScopeId;
    }

}
