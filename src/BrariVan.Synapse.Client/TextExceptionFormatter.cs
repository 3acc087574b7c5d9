using System;
using System.Collections.Specialized;
using System.IO;

namespace BrariVan.Synapse.Client
{
    /// <summary>
    /// Writes an exception for the CreateLogMessage extensions as plain text: the additional info first, then type,
    /// message, source, help link and stack trace of the exception and of each inner exception. Every
    /// line starts with indentCount tabs; each inner exception is indented one tab further.
    /// </summary>
    internal sealed class TextExceptionFormatter
    {
        private readonly TextWriter _writer;
        private readonly Exception _exception;
        private readonly int _indentCount;

        public TextExceptionFormatter(TextWriter writer, Exception exception, int indentCount)
        {
            _writer = writer;
            _exception = exception;
            _indentCount = indentCount;
            AdditionalInfo = new NameValueCollection();
        }

        public NameValueCollection AdditionalInfo { get; }

        public void Format()
        {
            var indent = new string('\t', _indentCount);
            if (AdditionalInfo.Count > 0)
            {
                _writer.WriteLine(indent + "Additional Info:");
                foreach (string key in AdditionalInfo.AllKeys)
                {
                    _writer.WriteLine("{0}{1} : {2}", indent, key, AdditionalInfo[key]);
                }
                _writer.WriteLine();
            }

            for (var exception = _exception; exception != null; exception = exception.InnerException)
            {
                if (exception != _exception)
                {
                    _writer.WriteLine();
                    _writer.WriteLine(indent + "Inner Exception");
                    indent += "\t";
                }

                _writer.WriteLine(indent + "Exception Type: " + exception.GetType().FullName);
                _writer.WriteLine(indent + "Message: " + exception.Message);
                _writer.WriteLine(indent + "Source: " + (exception.Source ?? "NULL"));
                _writer.WriteLine(indent + "HelpLink: " + (exception.HelpLink ?? "NULL"));
                _writer.WriteLine(indent + "StackTrace Information");
                _writer.WriteLine(indent + (exception.StackTrace ?? "The stack trace is unavailable."));
            }
        }
    }
}
