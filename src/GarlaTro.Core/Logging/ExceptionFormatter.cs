/*
 * Turns an exception into a readable text report. Each Format call creates a fresh TextFormatter
 * over a new StringWriter. That formatter writes the type name and a timestamp, then the
 * exception's own details and its public properties and fields. Next comes a block of environment
 * information, and finally the chain of inner exceptions. Inner exceptions are written
 * recursively, and each level is indented one tab deeper than its parent.
 */
namespace GarlaTro.Core.Logging
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Threading;

    using BrariVan.Common;

    /// <summary>
    ///     Default implementation of the <see cref="IExceptionFormatter" /> that gets the output in text.
    /// </summary>
    internal sealed class ExceptionFormatter : IExceptionFormatter
    {
        #region Constants

        /// <summary>
        /// The heading above each inner exception; its length also sets the length of the dash
        /// underline, 16 characters.
        /// </summary>
        private const string InnerException = "Inner exception:";
        #endregion

        #region Static Fields

        /// <summary>
        /// Properties skipped by reflection: Message, Source and StackTrace are already written
        /// explicitly, and InnerException is written by the recursion. HelpLink is simply omitted.
        /// </summary>
        private static readonly HashSet<string> IgnoredProperties = new HashSet<string>(new[]
                                                                                         {
                                                                                             "Source",
                                                                                             "Message",
                                                                                             "HelpLink",
                                                                                             "InnerException",
                                                                                             "StackTrace"
                                                                                         });
        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     Formats the information about exception to retrieve exception description and error full description in text.
        /// </summary>
        /// <param name="exception">Source exception that could be used in formatted output.</param>
        /// <returns>String that contains exception data in human readable format.</returns>
        /// <exception cref="ArgumentNullException">When <paramref name="exception" /> is <c>null</c>.</exception>
        public string Format(Exception exception)
        {
            Guard.ArgumentIsNotNull(exception, "exception");

            using (StringWriter writer = new StringWriter())
            {
                // A new formatter per call means the indentation depth always starts at zero and
                // no state is shared between calls.
                TextFormatter stringFormatter = new TextFormatter(writer);

                stringFormatter.Format(exception);

                return writer.ToString();
            }
        }

        #endregion

        /// <summary>
        /// Implementation of formatting of exceptions that are presented
        /// as human-readable text
        /// </summary>
        private sealed class TextFormatter
        {
            #region Fields

            private readonly StringWriter _writer;

            /// <summary>
            /// The number of leading tabs for the current level: 0 for the outer exception, 1 for
            /// its inner exception, and so on.
            /// </summary>
            private int _innerDepth;
            #endregion

            #region Constructors and Destructors

            public TextFormatter(StringWriter writer)
            {
                _writer = writer;
            }

            #endregion

            #region Public Methods and Operators

            /// <summary>
            /// The additional info appears once, between the outer exception and its inner chain,
            /// and is not repeated for inner exceptions.
            /// </summary>
            public void Format(Exception exception)
            {
                WriteDescription(exception);
                WriteDateTime(DateTime.UtcNow);

                WriteException(exception);

                WriteAdditionalInfo();

                WriteInnerException(exception.InnerException);
            }

            #endregion

            #region Methods

            private void WriteAdditionalInfo()
            {
                // StringDictionary stores keys in lowercase and enumerates them in hash order, so
                // the labels print as "timestamp", "fullname" and so on, in no fixed order. The
                // TimeStamp value comes from a separate UtcNow read, so it can differ slightly
                // from the header time.
                StringDictionary dictionary = new StringDictionary
                                              {
                                                  { "TimeStamp", DateTime.UtcNow.ToString(CultureInfo.InvariantCulture) },
                                                  { "FullName", Assembly.GetExecutingAssembly().FullName },
                                                  {
                                                      "AppDomainName", AppDomain.CurrentDomain.FriendlyName
                                                  },
                                                  { "ThreadIdentity", Thread.CurrentPrincipal.Identity.Name }
                                              };

                _writer.WriteLine("Additional Info:");
                _writer.WriteLine();

                foreach (string key in dictionary.Keys)
                {
                    _writer.Write(key);
                    _writer.Write(" : ");
                    _writer.Write(dictionary[key]);
                    // Writes Environment.NewLine by hand, which matches what WriteLine would
                    // produce.
                    _writer.Write(Environment.NewLine);
                }
            }

            private void WriteDescription(Exception exception)
            {
                _writer.WriteLine(exception.GetType().FullName);
            }

            private void WriteDateTime(DateTime utcNow)
            {
                // Converts the UTC time to local time but formats it with the invariant "G"
                // pattern, so the layout does not depend on the current culture.
                _writer.WriteLine(utcNow.ToLocalTime().ToString("G", DateTimeFormatInfo.InvariantInfo));
            }

            private void WriteException(Exception exception)
            {
                // All lines here go through IndentAndWriteLine, so an inner exception's details
                // line up under its heading.
                IndentAndWriteLine("Exception type: {0}", exception.GetType().AssemblyQualifiedName);
                IndentAndWriteLine("Exception message: {0}", exception.Message);
                IndentAndWriteLine("Exception source: {0}", exception.Source);

                WriteReflectionInfo(exception);
                WriteStackTrace(exception.StackTrace);
            }

            private void WriteInnerException(Exception exception)
            {
                // A null inner exception ends the recursion.
                if (exception != null)
                {
                    // Raising the depth before writing makes the heading, the underline and all
                    // details of this level one tab deeper.
                    _innerDepth++;

                    Indent();

                    string dash = new string('-', InnerException.Length);

                    _writer.WriteLine(InnerException);
                    Indent();
                    _writer.WriteLine(dash);

                    WriteException(exception);

                    WriteInnerException(exception.InnerException);

                    // Restores the caller's depth after the whole deeper chain has been written.
                    _innerDepth--;
                }
            }

            private void WriteReflectionInfo(Exception exception)
            {
                Type exceptionType = exception.GetType();
                PropertyInfo[] properties =
                    exceptionType.GetProperties(BindingFlags.Public | BindingFlags.Instance);

                foreach (PropertyInfo property in properties)
                {
                    // Indexed properties are excluded because GetValue with null index arguments
                    // cannot read them.
                    if (property.CanRead && !IgnoredProperties.Contains(property.Name) &&
                        property.GetIndexParameters().Length == 0)
                    {
                        object value;

                        try
                        {
                            // A getter that throws surfaces as TargetInvocationException, which is
                            // turned into a placeholder text. Other exception types still
                            // propagate out of Format.
                            value = property.GetValue(exception, null);
                        }
                        catch (TargetInvocationException)
                        {
                            value = "Property access failed";
                        }

                        IndentAndWriteLine("{0} : {1}", property.Name, value);
                    }
                }

                // Public instance fields are listed after the properties, with the same
                // indentation.
                FieldInfo[] fields = exceptionType.GetFields(BindingFlags.Public | BindingFlags.Instance);
                foreach (FieldInfo field in fields)
                {
                    object value;
                    try
                    {
                        value = field.GetValue(exception);
                    }
                    catch (TargetInvocationException)
                    {
                        value = "Field access failed";
                    }

                    IndentAndWriteLine("{0} : {1}", field.Name, value);
                }
            }

            private void WriteStackTrace(string stackTrace)
            {
                // Exceptions that were never thrown have no stack trace, so the whole block is
                // skipped.
                if (!string.IsNullOrEmpty(stackTrace))
                {
                    Indent();
                    _writer.Write("Stack trace: ");

                    string indent = new string('\t', _innerDepth);

                    // Every newline gets the current depth's tabs appended, so continuation lines
                    // keep the indent; at depth 2, each line after the first starts with two tabs.
                    // "\r\n" breaks work as well, since they contain "\n".
                    _writer.WriteLine(stackTrace.Replace("\n", "\n" + indent));
                    _writer.WriteLine();
                }
            }

            private void IndentAndWriteLine(string format, params object[] arg)
            {
                Indent();
                _writer.WriteLine(format, arg);
            }

            private void Indent()
            {
                // Writes nothing at depth 0.
                for (int i = 0; i < _innerDepth; i++)
                    _writer.Write('\t');
            }

            #endregion
        }
    }
}
