// Stand-in for Nito.AsyncEx v4's AsyncFactory / AsyncFactory<TResult>.FromApm, handed on to TaskFactory.FromAsync.
using System;
using System.Threading.Tasks;

namespace Nito.AsyncEx
{
    public static class AsyncFactory
    {
        public static Task FromApm(Func<AsyncCallback, object, IAsyncResult> beginMethod, Action<IAsyncResult> endMethod)
            => Task.Factory.FromAsync(beginMethod, endMethod, null);

        public static Task FromApm<TArg0, TArg1, TArg2>(Func<TArg0, TArg1, TArg2, AsyncCallback, object, IAsyncResult> beginMethod,
            Action<IAsyncResult> endMethod, TArg0 arg0, TArg1 arg1, TArg2 arg2)
            => Task.Factory.FromAsync(beginMethod, endMethod, arg0, arg1, arg2, null);
    }

    public static class AsyncFactory<TResult>
    {
        public static Task<TResult> FromApm<TArg0, TArg1, TArg2>(Func<TArg0, TArg1, TArg2, AsyncCallback, object, IAsyncResult> beginMethod,
            Func<IAsyncResult, TResult> endMethod, TArg0 arg0, TArg1 arg1, TArg2 arg2)
            => Task<TResult>.Factory.FromAsync(beginMethod, endMethod, arg0, arg1, arg2, null);
    }
}
