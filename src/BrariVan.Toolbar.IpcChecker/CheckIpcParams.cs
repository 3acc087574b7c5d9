/*
 * Carries the names and the window handle that a host checker and a client checker process share,
 * turning them into a command line for the child process and reading them back from one.
 * ToCommandLineArguments writes each value that is set as a quoted /Name="value" pair.
 * FromCommandLineArguments reads the same names back through CommandLineArgumentParser, so the two
 * methods must stay in step when a property is added or renamed.
 */
using System;
using System.Text;
using BrariVan.Toolbar.Foundation.CommandLine;

namespace BrariVan.Toolbar.IpcChecker
{
    public class CheckIpcParams
    {
        public string NamedPipeName { get; set; }
        public string WcfHostUri { get; set; }
        public string EventWaitHandleName { get; set; }
        public IntPtr? ParentWindowHwnd { get; set; }

        /// <summary>
        /// Null or empty strings and a null handle are left out, so a value that was never set
        /// reaches the child as absent. Each pair ends with a space, so a non-empty result has a
        /// trailing space. Values are wrapped in quotes but not escaped.
        /// </summary>
        public string ToCommandLineArguments()
        {
            var sb = new StringBuilder();
            if (!string.IsNullOrEmpty(WcfHostUri))
            {
                sb.Append("/WcfHostUri=\"" + WcfHostUri + "\" ");
            }
            if (!string.IsNullOrEmpty(EventWaitHandleName))
            {
                sb.Append("/EventWaitHandleName=\"" + EventWaitHandleName + "\" ");
            }
            if (!string.IsNullOrEmpty(NamedPipeName))
            {
                sb.Append("/NamedPipeName=\"" + NamedPipeName + "\" ");
            }
            if (ParentWindowHwnd != null)
            {
                // The handle is written as its 64-bit integer value. For example, a handle of
                // 0x1A2B becomes /ParentWindowHwnd="6699", which ParseNullableIntPtr turns back
                // into the same IntPtr.
                sb.Append(string.Format("/{0}=\"{1}\" ", nameof(ParentWindowHwnd), ParentWindowHwnd.Value.ToInt64()));
            }

            return sb.ToString();
        }

        public static CheckIpcParams FromCommandLineArguments(string[] args)
        {
            var arguments = new CommandLineArgumentParser(args);
            return new CheckIpcParams
            {
                EventWaitHandleName = arguments.GetCommandLineArgumentValue(nameof(EventWaitHandleName)),
                NamedPipeName = arguments.GetCommandLineArgumentValue(nameof(NamedPipeName)),
                WcfHostUri = arguments.GetCommandLineArgumentValue(nameof(WcfHostUri)),
                ParentWindowHwnd = ParseNullableIntPtr(
                    arguments.GetCommandLineArgumentValue(nameof(ParentWindowHwnd))),
            };
        }

        /// <summary>
        /// Returns null for a missing, empty or non-numeric value instead of throwing, so a
        /// malformed handle leaves ParentWindowHwnd unset.
        /// </summary>
        private static IntPtr? ParseNullableIntPtr(string stringValue)
        {
            if (!string.IsNullOrEmpty(stringValue) && long.TryParse(stringValue, out var int64Value))
            {
                return new IntPtr(int64Value);
            }
            return null;
        }
    }
}
