/*
 * Checks arguments and state, and throws ArgumentException, ArgumentNullException,
 * InvalidOperationException or ObjectDisposedException when a check fails. Messages come from
 * resource format strings read once into static fields and filled in with FormatWithArguments. An
 * optional provider delegate replaces the default message. Parameter names are either passed as
 * strings or read from a lambda through GetParameterName; the Func<Expression<...>> overloads
 * build that lambda only when a check fails. DebuggerStepThrough keeps the debugger from stepping
 * into these checks.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using BrariVan.Scaffolding.Properties;

namespace BrariVan.Common {
    [DebuggerStepThrough]
    public static class Guard {
        /// <summary>
        /// The resource strings are read once, when the class is initialized, so later culture
        /// changes on the thread do not change these messages.
        /// </summary>
        private static readonly string ArgumentShouldSatisfyMessage = Resources.ArgumentShouldSatisfy;
        private static readonly string ArgumentShouldNotSatisfyMessage = Resources.ArgumentShouldNotSatisfy;
        private static readonly string ArgumentShouldNotBeMessage = Resources.ArgumentShouldNotBe;
        private static readonly string ValueShouldBeMessage = Resources.ValueShouldBe;
        private static readonly string ValueShouldNotBeMessage = Resources.ValueShouldNotBe;
        private static readonly string ValueTypeShouldBeMessage = Resources.ValueTypeShouldBe;
        private static readonly string ObjectAlreadyDisposedMessage = Resources.ObjectAlreadyDisposed;

        public static void ArgumentIsNotEqualTo<T>(T value, T expectedValue, Func<Expression<Func<T>>> reference, Func<string> errorMessageProvider = null) {
            // Uses the static object.Equals, so two nulls count as equal and value types are boxed
            // before they are compared.
            if (Equals(value, expectedValue)) {
                // The reference lambda is built and walked only on failure, so the passing path
                // pays no expression-tree cost.
                var paramName = ExpressionExtensions.GetParameterName(reference());
                throw new ArgumentException(GenerateErrorMessage(errorMessageProvider, ArgumentShouldNotBeMessage.FormatWithArguments(expectedValue)), paramName);
            }
        }

        public static void ArgumentIsNotEqualTo<T>(T value, T expectedValue, string paramName, Func<string> errorMessageProvider = null) {
            if (Equals(value, expectedValue)) {
                throw new ArgumentException(GenerateErrorMessage(errorMessageProvider, ArgumentShouldNotBeMessage.FormatWithArguments(expectedValue)), paramName);
            }
        }

        public static void ArgumentIsNotNull<T>(T value, Func<Expression<Func<T>>> reference, Func<string> errorMessageProvider = null) {
            // For a non-nullable value type T this comparison is always false, so the check never
            // throws; for Nullable<T> it tests HasValue.
            if (value == null) {
                var paramName = ExpressionExtensions.GetParameterName(reference());
                throw new ArgumentNullException(paramName, GenerateErrorMessage(errorMessageProvider, ArgumentShouldNotBeMessage.FormatWithArguments("null")));
            }
        }

        /// <summary>
        /// Takes the expression itself, so the caller builds the tree on every call, even when the
        /// value is not null.
        /// </summary>
        public static void ArgumentIsNotNull<T>(T value, Expression<Func<T>> reference, Func<string> errorMessageProvider = null) {
            if (value == null) {
                var paramName = ExpressionExtensions.GetParameterName(reference);
                throw new ArgumentNullException(paramName, GenerateErrorMessage(errorMessageProvider, ArgumentShouldNotBeMessage.FormatWithArguments("null")));
            }
        }

        /// <summary>
        /// Extension form. paramName may be null, in which case the exception carries no parameter
        /// name.
        /// </summary>
        public static void ArgumentIsNotNull<T>(this T value, string paramName = null, Func<string> errorMessageProvider = null) {
            if (value == null) {
                throw new ArgumentNullException(paramName, GenerateErrorMessage(errorMessageProvider, ArgumentShouldNotBeMessage.FormatWithArguments("null")));
            }
        }

        /// <summary>
        /// Separates null from empty: null gives ArgumentNullException, and a zero-length string
        /// gives ArgumentException. Whitespace-only strings pass.
        /// </summary>
        public static void ArgumentIsNotEmpty(string value, Func<Expression<Func<string>>> reference, Func<string> errorMessageProvider = null) {
            if (value == null) {
                var paramName = ExpressionExtensions.GetParameterName(reference());
                throw new ArgumentNullException(paramName, GenerateErrorMessage(errorMessageProvider, ArgumentShouldNotBeMessage.FormatWithArguments("null")));
            }

            if (value.Length == 0) {
                var paramName = ExpressionExtensions.GetParameterName(reference());
                throw new ArgumentException(GenerateErrorMessage(errorMessageProvider, ArgumentShouldNotBeMessage.FormatWithArguments(value)), paramName);
            }
        }

        public static void ArgumentIsNotEmpty(string value, string paramName, Func<string> errorMessageProvider = null) {
            if (value == null) {
                throw new ArgumentNullException(paramName, GenerateErrorMessage(errorMessageProvider, ArgumentShouldNotBeMessage.FormatWithArguments("null")));
            }

            if (value.Length == 0) {
                throw new ArgumentException(GenerateErrorMessage(errorMessageProvider, ArgumentShouldNotBeMessage.FormatWithArguments(value)), paramName);
            }
        }

        /// <summary>
        /// T only types the reference lambda; the caller has already evaluated the condition.
        /// </summary>
        public static void ArgumentSatisfies<T>(bool value, Func<Expression<Func<T>>> reference, Func<string> errorMessageProvider = null) {
            if (!value) {
                var paramName = ExpressionExtensions.GetParameterName(reference());
                throw new ArgumentException(GenerateErrorMessage(errorMessageProvider, ArgumentShouldSatisfyMessage), paramName);
            }
        }

        /// <summary>
        /// The provider has no default and is used as the whole message, so it must not be null
        /// when the condition is false.
        /// </summary>
        public static void ArgumentSatisfies(bool value, string paramName, Func<string> errorMessageProvider) {
            if (!value) {
                throw new ArgumentException(errorMessageProvider(), paramName);
            }
        }

        /// <summary>
        /// When errorMessage is null, the generic resource text is used instead.
        /// </summary>
        public static void ArgumentSatisfies(bool value, string paramName, string errorMessage = null) {
            if (!value) {
                throw new ArgumentException(errorMessage ?? ArgumentShouldSatisfyMessage, paramName);
            }
        }

        public static void ArgumentNotSatisfies<T>(bool value, Func<Expression<Func<T>>> reference, Func<string> errorMessageProvider = null) {
            if (value) {
                var paramName = ExpressionExtensions.GetParameterName(reference());
                throw new ArgumentException(GenerateErrorMessage(errorMessageProvider, ArgumentShouldNotSatisfyMessage), paramName);
            }
        }

        public static void ArgumentNotSatisfies(bool value, string paramName, Func<string> errorMessageProvider) {
            if (value) {
                throw new ArgumentException(errorMessageProvider(), paramName);
            }
        }

        public static void ArgumentNotSatisfies(bool value, string paramName, string errorMessage = null) {
            if (value) {
                throw new ArgumentException(errorMessage ?? ArgumentShouldNotSatisfyMessage, paramName);
            }
        }

        /// <summary>
        /// Formats the message with the expected value first and the actual value second.
        /// </summary>
        public static void AreEqual<T>(T value, T expectedValue, Func<string> errorMessageProvider = null) {
            if (!Equals(value, expectedValue)) {
                throw new InvalidOperationException(GenerateErrorMessage(errorMessageProvider, ValueShouldBeMessage.FormatWithArguments(expectedValue, value)));
            }
        }

        public static void AreNotEqual<T>(T value, T notExpectedValue, Func<string> errorMessageProvider = null) {
            if (Equals(value, notExpectedValue)) {
                throw new InvalidOperationException(GenerateErrorMessage(errorMessageProvider, ValueShouldBeMessage.FormatWithArguments(notExpectedValue, value)));
            }
        }

        public static void IsNull<T>(T value, Func<string> errorMessageProvider = null) where T : class {
            if (value != null) {
                throw new InvalidOperationException(GenerateErrorMessage(errorMessageProvider, ValueShouldBeMessage.FormatWithArguments("null")));
            }
        }

        public static void IsNotNull<T>(this T value, Func<string> errorMessageProvider = null) where T : class {
            if (value == null) {
                throw new InvalidOperationException(GenerateErrorMessage(errorMessageProvider, ValueShouldNotBeMessage.FormatWithArguments("null")));
            }
        }

        public static void IsTrue(bool value, Func<string> errorMessageProvider = null) {
            if (!value) {
                throw new InvalidOperationException(GenerateErrorMessage(errorMessageProvider, ValueShouldBeMessage.FormatWithArguments(true)));
            }
        }

        public static void IsTrue(bool value, string errorMessage) {
            if (!value) {
                throw new InvalidOperationException(errorMessage);
            }
        }

        /// <summary>
        /// Builds the message from a readable type name: Dictionary&lt;string, int&gt; prints as
        /// Dictionary`2[String, Int32].
        /// </summary>
        public static void EnsureNotDisposed(bool isDisposed, Type type) {
            if (isDisposed) {
                throw new ObjectDisposedException(string.Format(ObjectAlreadyDisposedMessage, PrettyPrintName(type)));
            }
        }

        public static void IsFalse(bool value, Func<string> errorMessageProvider = null) {
            if (value) {
                throw new InvalidOperationException(GenerateErrorMessage(errorMessageProvider, ValueShouldBeMessage.FormatWithArguments(false)));
            }
        }

        /// <summary>
        /// Throws InvalidOperationException for null, then checks assignability, so subclasses of T
        /// and types implementing T pass. The failure message lambda runs only when the check
        /// fails.
        /// </summary>
        public static void OfType<T>(object value) {
            IsNotNull(value);

            var valueType = value.GetType();
            var targetType = typeof(T);
            IsTrue(targetType.IsAssignableFrom(valueType), () => ValueTypeShouldBeMessage.FormatWithArguments(targetType.FullName, valueType.FullName));
        }

        /// <summary>
        /// The provider wins over the default message. Even so, the caller has already formatted
        /// the default message before this call, whether or not a provider is given.
        /// </summary>
        private static string GenerateErrorMessage(Func<string> errorMessageProvider, string defaultMessage) {
            if (errorMessageProvider == null) {
                return defaultMessage;
            }

            return errorMessageProvider();
        }

        /// <summary>
        /// Recurses into generic arguments, so nested generics print fully:
        /// List&lt;Dictionary&lt;string, int&gt;&gt; becomes List`1[Dictionary`2[String, Int32]].
        /// </summary>
        private static string PrettyPrintName(Type type) {
            ArgumentIsNotNull(type, "type");

            var result = new StringBuilder();
            result.Append(type.Name);
            if (type.IsGenericType) {
                var genericArguments = type.GetGenericArguments();
                result.Append('[')
                    .Append(string.Join(", ", genericArguments.Select(PrettyPrintName)))
                    .Append(']');
            }

            return result.ToString();
        }
    }
}
