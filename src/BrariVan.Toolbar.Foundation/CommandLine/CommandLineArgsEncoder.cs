/*
 * Converts between an argument list and a single command-line string. Encode joins arguments with
 * single spaces, quoting any that contain a space and escaping quotes and the backslashes before
 * them. Decode splits a string back into arguments by the same rules, tracking quote parity and
 * runs of backslashes. Under these rules say "hi" encodes to "say \"hi\"" and decodes back to say
 * "hi".
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BrariVan.Toolbar.Foundation.CommandLine
{
    public class CommandLineArgsEncoder
    {
        public static string Encode(IEnumerable<string> args)
        {
            var builder = new StringBuilder();
            foreach (var arg in args)
            {
                if (builder.Length > 0)
                {
                    builder.Append(" ");
                }
                AddEncodedArg(builder, arg);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Quotes the argument only when it contains a space character, not other whitespace; an
        /// empty argument appends nothing.
        /// </summary>
        public static void AddEncodedArg(StringBuilder sb, string arg)
        {
            //http: //blogs.msdn.com/b/twistylittlepassagesallalike/archive/2011/04/23/everyone-quotes-arguments-the-wrong-way.aspx
            bool needsQuote = arg.Contains(' ');
            sb.Append('\"', needsQuote ? 1 : 0);
            // Backslashes are counted rather than written at once because their meaning depends on
            // what follows: before a quote each must be doubled, elsewhere they are literal.
            var backslashCount = 0;
            foreach (var c in arg)
            {
                if (c == '\\')
                {
                    backslashCount++;
                }
                else if (c == '\"')
                {
                    // A run of n backslashes before a quote becomes 2n backslashes plus an escaped
                    // quote, so a\"b is written a\\\"b and Decode reads it back as a\"b.
                    sb.Append('\\', backslashCount * 2);
                    backslashCount = 0;
                    sb.Append("\\\"");
                }
                else
                {
                    if (backslashCount > 0)
                    {
                        sb.Append('\\', backslashCount);
                        backslashCount = 0;
                    }
                    sb.Append(c);
                }
            }
            // Trailing backslashes are written once, then once more only when the argument is
            // quoted, so they cannot escape the closing quote: a b\ becomes "a b\\", while
            // unquoted x\ stays x\.
            sb.Append('\\', backslashCount); // trailing \'s 
            sb.Append('\\', backslashCount * (needsQuote ? 1 : 0)); // trailing \'s 
            sb.Append('\"', needsQuote ? 1 : 0); // trailing "
        }

        /// <summary>
        /// transforms command line string into string array same as BCL does when constructs args to Main(string[] args)
        /// </summary>
        /// <see cref="https://github.com/dotnet/corefx/blob/master/src/System.Private.CoreLib/src/System/Environment.cs#L662"/>
        public static string[] Decode(string commandLine)
        {
            // The parity of quoteCount says whether the scanner is inside quotes; backslashCount
            // holds a pending run whose meaning depends on the next character.
            int quoteCount = 0;
            int backslashCount = 0;
            var args = new List<string>();
            StringBuilder currentArg = new StringBuilder();

            for (int i = 0; i < commandLine.Length; i++)
            {
                var currentCharacter = commandLine[i];

                if (currentCharacter == '\\')
                {
                    ++backslashCount;
                }
                else
                {
                    if (currentCharacter == '\"')
                    {
                        if (backslashCount == 0)
                        {
                            quoteCount++;
                        }
                        else
                        {
                            // n backslashes before a quote yield n/2 backslashes. An odd n makes
                            // the quote literal; an even n lets it toggle quoting. So \\\" gives
                            // \" and \\" gives \ plus a toggle.
                            currentArg.Append('\\', backslashCount / 2);
                            currentArg.Append('\"', backslashCount % 2);
                            quoteCount += 1 - backslashCount % 2;
                        }
                    }
                    else if (char.IsWhiteSpace(currentCharacter) && quoteCount % 2 == 0)
                    {
                        currentArg.Append('\\', backslashCount);
                        if (currentArg.Length > 0)
                        {
                            args.Add(currentArg.ToString());
                        }

                        currentArg = currentArg.Clear();
                    }
                    else
                    {
                        if (backslashCount > 0)
                        {
                            currentArg.Append('\\', backslashCount);
                        }

                        currentArg.Append(currentCharacter);
                    }

                    backslashCount = 0;
                }
            }

            // Backslashes at the very end have nothing after them and are kept literally.
            if (backslashCount > 0)
            {
                currentArg.Append('\\', backslashCount);

            }

            if (currentArg.Length > 0)
            {
                args.Add(currentArg.ToString());
            }

            return args.ToArray();
        }
    }
}
