/*
 * Helpers for composing prerequisites and reading values through them. The ToMultiple and
 * ToMultipleByOr methods wrap an existing plain or keyed prerequisite in its multi-value form.
 * Select and Zip wrap one or two prerequisites together with a conversion function. The Get and
 * GetFactory shortcuts build a new unkeyed Prerequisite of the requested type and ask the callback
 * context for it. Two shared prerequisite keys are also exposed for value and context providers.
 */
using BrariVan.Common;
using System;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Contracts
{
    public static class PrerequisiteExtensions
    {
        /// <summary>
        /// Keyed by a member of a private enum, so code outside this class cannot construct that
        /// key value itself and has to use this field.
        /// </summary>
        public static readonly Prerequisite<object> ValuePrerequisiteProvideKey = new KeyedPrerequisite<PrerequisiteType, object>(PrerequisiteType.ValuePrerequisite);
        public static readonly ContextPrerequisite<object> ContextPrerequisiteProviderKey = new ();

        /// <summary>
        /// Only wraps the prerequisite; nothing is resolved until the result is used elsewhere.
        /// </summary>
        public static MultiplePrerequisite<TPrerequisite> ToMultiple<TPrerequisite>(this Prerequisite<TPrerequisite> prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

            return new MultiplePrerequisite<TPrerequisite>(prerequisite);
        }

        public static MultiplePrerequisiteByOr<TPrerequisite> ToMultipleByOr<TPrerequisite>(this Prerequisite<TPrerequisite> prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

            return new MultiplePrerequisiteByOr<TPrerequisite>(prerequisite);
        }

        /// <summary>
        /// Keyed overloads return the keyed multiple types, so the key survives the wrapping.
        /// </summary>
        public static KeyedMultiplePrerequisite<TKey, TPrerequisite> ToMultiple<TKey, TPrerequisite>(this KeyedPrerequisite<TKey, TPrerequisite> prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

            return new KeyedMultiplePrerequisite<TKey, TPrerequisite>(prerequisite);
        }

        public static KeyedMultiplePrerequisiteByOr<TKey, TPrerequisite> ToMultipleByOr<TKey, TPrerequisite>(this KeyedPrerequisite<TKey, TPrerequisite> prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

            return new KeyedMultiplePrerequisiteByOr<TKey, TPrerequisite>(prerequisite);
        }

        /// <summary>
        /// Asks for an IFactory&lt;TResult&gt; instead of TResult, so the caller decides when
        /// instances are created; the arity variants below differ only in the factory's type
        /// arguments.
        /// </summary>
        public static IFactory<TResult> GetFactory<TResult>(this IPrerequisiteCallbackContext callbackContext)
        {
            Guard.ArgumentIsNotNull(callbackContext, nameof(callbackContext));

            return callbackContext.Get(new Prerequisite<IFactory<TResult>>());
        }

        /// <summary>
        /// Asks for a new unkeyed Prerequisite&lt;TResult&gt;; keyed registrations need the
        /// context's Get with a KeyedPrerequisite.
        /// </summary>
        public static TResult Get<TResult>(this IPrerequisiteCallbackContext callbackContext)
        {
            Guard.ArgumentIsNotNull(callbackContext, nameof(callbackContext));

            return callbackContext.Get(new Prerequisite<TResult>());
        }

        public static IFactory<T, TResult> GetFactory<T, TResult>(this IPrerequisiteCallbackContext callbackContext)
        {
            Guard.ArgumentIsNotNull(callbackContext, nameof(callbackContext));

            return callbackContext.Get(new Prerequisite<IFactory<T, TResult>>());
        }

        public static IFactory<T1, T2, TResult> GetFactory<T1, T2, TResult>(this IPrerequisiteCallbackContext callbackContext)
        {
            Guard.ArgumentIsNotNull(callbackContext, nameof(callbackContext));

            return callbackContext.Get(new Prerequisite<IFactory<T1, T2, TResult>>());
        }

        public static IFactory<T1, T2, T3, TResult> GetFactory<T1, T2, T3, TResult>(this IPrerequisiteCallbackContext callbackContext)
        {
            Guard.ArgumentIsNotNull(callbackContext, nameof(callbackContext));

            return callbackContext.Get(new Prerequisite<IFactory<T1, T2, T3, TResult>>());
        }

        public static IFactory<T1, T2, T3, T4, TResult> GetFactory<T1, T2, T3, T4, TResult>(this IPrerequisiteCallbackContext callbackContext)
        {
            Guard.ArgumentIsNotNull(callbackContext, nameof(callbackContext));

            return callbackContext.Get(new Prerequisite<IFactory<T1, T2, T3, T4, TResult>>());
        }

        /// <summary>
        /// Returns a ConverterPrerequisite that holds the source and the function; convertFunc is
        /// not called here.
        /// </summary>
        public static Prerequisite<TConverted> Select<T, TConverted>(this Prerequisite<T> prerequisite, Func<T, TConverted> convertFunc)
        {
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));
            Guard.ArgumentIsNotNull(convertFunc, nameof(convertFunc));

            return new ConverterPrerequisite<T, TConverted>(prerequisite, convertFunc);
        }

        /// <summary>
        /// Combines two prerequisites into one whose value is built by convertFunc from both.
        /// </summary>
        public static Prerequisite<TConverted> Zip<TFirst, TSecond, TConverted>(this Prerequisite<TFirst> first, Prerequisite<TSecond> second, Func<TFirst, TSecond, TConverted> convertFunc)
        {
            Guard.ArgumentIsNotNull(first, nameof(first));
            Guard.ArgumentIsNotNull(second, nameof(second));
            Guard.ArgumentIsNotNull(convertFunc, nameof(convertFunc));

            return new ConverterPrerequisite<TFirst, TSecond, TConverted>(first, second, convertFunc);
        }

        /// <summary>
        /// Not an extension method, so it is called as PrerequisiteExtensions.Zip&lt;A, B,
        /// C&gt;(f); it uses unkeyed prerequisites of TFirst and TSecond.
        /// </summary>
        public static Prerequisite<TConverted> Zip<TFirst, TSecond, TConverted>(Func<TFirst, TSecond, TConverted> convertFunc)
        {
            Guard.ArgumentIsNotNull(convertFunc, nameof(convertFunc));

            return new ConverterPrerequisite<TFirst, TSecond, TConverted>(new Prerequisite<TFirst>(), new Prerequisite<TSecond>(), convertFunc);
        }

        public static bool IsMultipleByOr(this IPrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

            // HasFlag is true only when every bit of MultipleByOr is set in Options, whatever
            // other flags are also set.
            return prerequisite.Options.HasFlag(PrerequisiteOptions.MultipleByOr);
        }

        /// <summary>
        /// Private, so only this class can create its members; it exists only to supply a key
        /// value.
        /// </summary>
        private enum PrerequisiteType
        {
            ValuePrerequisite
        }
    }
}
