/*
 * Adapts plain delegates to the IFactory interfaces for zero, one and two parameters. Each class
 * checks its delegate for null once, at construction, and then calls it on every Create. Whether
 * each call yields a new or a shared object depends only on the delegate.
 */
using System;

namespace BrariVan.Common {
    public class DelegateFactory<TResult> : IFactory<TResult> {
        private readonly Func<TResult> _createFunc;

        public DelegateFactory(Func<TResult> createFunc) {
            Guard.ArgumentIsNotNull(createFunc, "createFunc");

            _createFunc = createFunc;
        }

        public TResult Create() {
            return _createFunc();
        }

        /// <summary>
        /// Returns the same instance typed as the interface, so callers can hold it by its
        /// interface without a cast.
        /// </summary>
        public IFactory<TResult> AsFactory() {
            return this;
        }
    }

    public class DelegateFactory<TParam, TResult> : IFactory<TParam, TResult> {
        private readonly Func<TParam, TResult> _createFunc;

        public DelegateFactory(Func<TParam, TResult> createFunc) {
            Guard.ArgumentIsNotNull(createFunc, "createFunc");

            _createFunc = createFunc;
        }

        public TResult Create(TParam param) {
            return _createFunc(param);
        }

        public IFactory<TParam, TResult> AsFactory() {
            return this;
        }
    }

    public class DelegateFactory<TParam1, TParam2, TResult> : IFactory<TParam1, TParam2, TResult> {
        private readonly Func<TParam1, TParam2, TResult> _createFunc;

        public DelegateFactory(Func<TParam1, TParam2, TResult> createFunc) {
            Guard.ArgumentIsNotNull(createFunc, "createFunc");

            _createFunc = createFunc;
        }

        public TResult Create(TParam1 param1, TParam2 param2) {
            return _createFunc(param1, param2);
        }
    }
}
