using System;
using System.Diagnostics.CodeAnalysis;

namespace BrariVan.Toolbar.Foundation
{
    /// <summary>
    ///     Provides helper methods for checking arguments.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Comes with the package.")]
    public static class Argument
    {
        /// <summary>
        ///     Requires the value not to be null.
        /// </summary>
        /// <typeparam name="T">The type of value.</typeparam>
        /// <param name="value">The value.</param>
        /// <param name="argumentName">The name of the argument being checked.</param>
        /// <exception cref="ArgumentNullException">The value is <c>null</c>.</exception>
        public static void RequireNotNull<T>(T value, string argumentName) where T : class
        {
            // Only null is rejected here; empty strings and empty collections pass.
            if (value == null)
            {
                throw new ArgumentNullException(argumentName);
            }
        }

        /// <summary>
        ///     Requires the <paramref name="condition"/> to be true
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <param name="argumentName">Name of the paremeter that will be in the exception message.</param>
        /// <param name="message">The message to append to ane argument exception.</param>
        /// <exception cref="ArgumentException">The condition is <c>false</c>.</exception>
        public static void Require(bool condition, string argumentName, string message = null)
        {
            // Nothing is allocated when the condition holds, so this is cheap to call on hot
            // paths.
            if (condition)
            {
                return;
            }

            // Without a message, the argument name becomes the exception message and ParamName
            // stays unset.
            if (message == null)
            {
                throw new ArgumentException(argumentName);
            }

            throw new ArgumentException(message, argumentName);
        }

        /// <summary>
        ///     The string argument is not null or empty string. 
        /// </summary>
        /// <param name="value">String value.</param>
        /// <param name="argumentName">Name of the paremeter that will be in 
        /// the exception message.</param>
        public static void RequireNotNullOrEmpty(string value, string argumentName)
        {
            // Null is reported as ArgumentNullException, and empty as ArgumentException, so
            // callers can tell the two apart. Whitespace-only strings pass.
            RequireNotNull(value, argumentName);
            Require(value != string.Empty, argumentName);
        }
    }
}
