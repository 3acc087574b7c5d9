/*
 * Starts processes and finds running ones. FindProcesses reads a snapshot of all processes from
 * WMI's Win32_Process and keeps those whose path and command line satisfy the conditions. It can
 * grow that set with all descendants through the parent ids, then opens each id as an IProcess,
 * leaving out any that can no longer be opened. Every process found or started is wrapped in
 * ProcessWrapper.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Processes
{
    /// <summary>
    /// Starts processes through System.Diagnostics.Process; finds them by the executable path and
    /// command line that WMI's Win32_Process gives, whose parent ids also lead to the children.
    /// </summary>
    public class ProcessFactory : IProcessFactory
    {
        private static readonly ILog Log = LogManager.GetLogger<ProcessFactory>();

        /// <summary>
        /// The using disposes only the Process object; the started program keeps running and is not
        /// waited for.
        /// </summary>
        public void Start(string fileName, string arguments = null)
        {
            // Without the shell a console program shares this process's console.
            using (Process.Start(new ProcessStartInfo(fileName, arguments ?? string.Empty) { UseShellExecute = false }))
            {
            }
        }

        public Task<IProcess> StartAsync(ProcessStartInfo startInfo)
        {
            // Process.Start runs on the thread pool so the caller is not blocked while the program
            // is launched.
            return Task.Run(() =>
            {
                var process = Process.Start(startInfo);
                // Process.Start can return null, for example when the shell hands the request to a
                // program that is already running; that becomes an exception instead of a null
                // IProcess.
                if (process == null)
                {
                    throw new InvalidOperationException($"No process was started for {startInfo.FileName}");
                }

                return (IProcess)new ProcessWrapper(process);
            });
        }

        public IProcess GetCurrent()
        {
            return new ProcessWrapper(Process.GetCurrentProcess());
        }

        public IProcess[] FindProcesses(Func<string, bool> processPathCondition, Func<string, bool> commandLineCondition = null, bool withChildProcesses = false)
        {
            // The process table is read once and used for both the match and the child search.
            // Path and CommandLine are null where WMI gives no value, so the conditions receive
            // null for those processes.
            var all = ReadProcesses();
            var ids = new HashSet<int>(all
                .Where(p => processPathCondition(p.Path) && (commandLineCondition == null || commandLineCondition(p.CommandLine)))
                .Select(p => p.Id));

            if (withChildProcesses)
            {
                bool added;
                // Repeats until a pass adds no new id, so the whole tree below each match is
                // collected. Example: with 10 matched, 20 a child of 10 and 30 a child of 20, the
                // first pass adds 20 and, depending on list order, possibly 30, and the loop ends
                // on the pass that adds nothing. ids only grows and is bounded by the listed ids,
                // so the loop ends.
                do
                {
                    added = false;
                    foreach (var child in all.Where(p => ids.Contains(p.ParentId)))
                    {
                        added |= ids.Add(child.Id);
                    }
                }
                while (added);
            }

            // Ids whose process can no longer be opened give null and are dropped, so the result
            // can be shorter than the set of matched ids.
            return ids.Select(Open).Where(p => p != null).ToArray();
        }

        private static IProcess Open(int id)
        {
            try
            {
                return new ProcessWrapper(Process.GetProcessById(id));
            }
            catch (Exception e) when (e is ArgumentException || e is InvalidOperationException || e is System.ComponentModel.Win32Exception)
            {
                // The process has exited since it was listed, or may not be watched.
                Log.Debug($"Process {id} left out", e);
                return null;
            }
        }

        private static List<ProcessEntry> ReadProcesses()
        {
            using (var searcher = new ManagementObjectSearcher("SELECT ProcessId, ParentProcessId, ExecutablePath, CommandLine FROM Win32_Process"))
            using (var results = searcher.Get())
            {
                return results.Cast<ManagementObject>().Select(o =>
                {
                    // Each ManagementObject is disposed as soon as its four values are copied.
                    using (o)
                    {
                        // Convert.ToInt32 turns WMI's unsigned process ids into int.
                        return new ProcessEntry(
                            Convert.ToInt32(o["ProcessId"]),
                            Convert.ToInt32(o["ParentProcessId"]),
                            (string)o["ExecutablePath"],
                            (string)o["CommandLine"]);
                    }
                }).ToList();
            }
        }

        private sealed class ProcessEntry
        {
            public ProcessEntry(int id, int parentId, string path, string commandLine)
            {
                Id = id;
                ParentId = parentId;
                Path = path;
                CommandLine = commandLine;
            }

            public int Id { get; }
            public int ParentId { get; }
            public string Path { get; }
            public string CommandLine { get; }
        }
    }
}
