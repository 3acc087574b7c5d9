/*
 * Starts a Java application from a JVM runtime package and reports whether that JVM is 64-bit.
 * LaunchApp builds one command line with BuildArguments and starts javaw.exe from the runtime's
 * bin folder. The app's output goes to a log file keyed by the app key. The process is returned
 * only after it becomes visible. IsX64 reads the machine type from the executable's PE header
 * once, on first use, and treats any read failure as not x64.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.CommandLine;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.ProcessLauncher;
using BrariVan.Toolbar.Foundation.Model.Packages;
using BrariVan.Toolbar.Foundation.Processes;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Runtime
{
    /// <summary>
    /// A JVM installed as a runtime package: starts a downloaded JNLP package's main class with its
    /// jars on the class path, its natives folder as library path and its j2se and property settings.
    /// </summary>
    internal class JavaRuntime : IJavaRuntime
    {
        private static readonly ILog Log = LogManager.GetLogger<JavaRuntime>();
        /// <summary>
        /// Machine field value that marks an x64 image in the PE/COFF header.
        /// </summary>
        private const ushort AmdMachineType = 0x8664;

        private readonly IFileSystem _fileSystem;
        private readonly IStandardOutputRedirector _standardOutputRedirector;
        private readonly IProcessVisibilityDetector _processVisibilityDetector;
        private readonly IPackage _runtimePackage;
        private readonly Lazy<bool> _isX64;

        public JavaRuntime(IFileSystem fileSystem, IStandardOutputRedirector standardOutputRedirector, IProcessVisibilityDetector processVisibilityDetector, IPackage runtimePackage)
        {
            _fileSystem = fileSystem;
            _standardOutputRedirector = standardOutputRedirector;
            _processVisibilityDetector = processVisibilityDetector;
            _runtimePackage = runtimePackage;
            // Deferred so the executable is opened only when IsX64 is first read. ReadMachineType
            // never throws, so the Lazy always caches a value, and a failed read leaves IsX64
            // false.
            _isX64 = new Lazy<bool>(() => ReadMachineType(JavaExecutablePath) == AmdMachineType);
        }

        public bool IsX64 => _isX64.Value;

        /// <summary>
        /// Windows path built from the runtime's installation directory; for example C:\jre gives
        /// C:\jre\bin\javaw.exe. Both the launch and the machine-type check use it.
        /// </summary>
        private string JavaExecutablePath => Path.Combine(_runtimePackage.InstallationDirectory, "bin", "javaw.exe");

        public async Task<IProcess> LaunchApp(
            string appKey,
            IJavaPackage javaPackage,
            IEnumerable<KeyValuePair<string, string>> parameters,
            IEnumerable<KeyValuePair<string, string>> environmentVariables,
            string standardInput,
            IProgress<IProgressStatus> progress,
            CancellationToken cancellationToken,
            IPerformanceMonitor perfMonitor,
            string additionalParameters = null,
            string customParameters = null)
        {
            // Cancellation is checked only here, before anything starts; the token is passed to
            // neither the start nor the visibility wait.
            cancellationToken.ThrowIfCancellationRequested();
            // A null parameter list is treated as empty; the environment variables and standard
            // input are passed on as given.
            var arguments = BuildArguments(javaPackage, parameters ?? Enumerable.Empty<KeyValuePair<string, string>>(), additionalParameters, customParameters);
            Log.InfoFormat("Starting Java application {0}: {1} {2}", appKey, JavaExecutablePath, arguments);

            // The working directory is the package's target directory, the same folder that
            // BuildArguments passes as java.library.path.
            var process = await _runtimePackage.StartAsync(
                JavaExecutablePath,
                arguments,
                javaPackage.TargetDirectory,
                environmentVariables,
                standardInput,
                standardOutputAction: (output, error) => _standardOutputRedirector.RedirectStandardOutputToLogFile(appKey, output, error)).ConfigureAwait(false);
            perfMonitor?.RecordStep("Launch Java process");

            // perfMonitor may be null, hence the null-conditional calls around each step.
            await _processVisibilityDetector.WaitForAppVisible(process).ConfigureAwait(false);
            perfMonitor?.RecordWaitingStep("Wait for Java app to become visible");
            return process;
        }

        /// <summary>
        /// JVM options first (heap sizes, the descriptor's and the caller's VM arguments, properties,
        /// library and class path), then the main class with the descriptor's arguments and the
        /// launch parameters.
        /// </summary>
        internal static string BuildArguments(IJavaPackage javaPackage, IEnumerable<KeyValuePair<string, string>> parameters, string additionalParameters, string customParameters)
        {
            var jnlp = javaPackage.JnlpDto;
            var args = new List<string>();
            var vmArgs = new List<string>();
            // Every j2se resource adds its own heap options and VM argument string, in resource
            // order.
            foreach (var j2Se in jnlp.Resources.OfType<IJ2SeResourceDto>())
            {
                if (!string.IsNullOrEmpty(j2Se.InitialHeapSize))
                {
                    args.Add("-Xms" + j2Se.InitialHeapSize);
                }

                if (!string.IsNullOrEmpty(j2Se.MaxHeapSize))
                {
                    args.Add("-Xmx" + j2Se.MaxHeapSize);
                }

                if (!string.IsNullOrEmpty(j2Se.JavaVmArgs))
                {
                    vmArgs.Add(j2Se.JavaVmArgs);
                }
            }

            // Each property resource becomes -Dname=value; for example name foo and value bar give
            // -Dfoo=bar.
            args.AddRange(jnlp.Resources.OfType<IPropertyResourceDto>().Select(p => $"-D{p.Name}={p.Value}"));
            args.Add("-Djava.library.path=" + javaPackage.TargetDirectory);
            args.Add("-cp");
            // Class path entries are joined with the Windows separator, so a.jar and b.jar give
            // a.jar;b.jar.
            args.Add(string.Join(";", javaPackage.DownloadedResources));
            args.Add(jnlp.ApplicationDescription.MainClass);
            // A null argument list from the descriptor adds nothing.
            args.AddRange(jnlp.ApplicationDescription.Arguments ?? new string[0]);

            // The VM argument strings are written as given, already split by the descriptor's author.
            var options = string.Join(" ", vmArgs.Concat(new[] { additionalParameters }).Where(s => !string.IsNullOrEmpty(s)));
            // Only the collected options go through the encoder. The VM argument strings and
            // additionalParameters stay outside it, so they must already be valid command-line
            // text.
            var command = CommandLineArgsEncoder.Encode(args);
            var tail = parameters.ToCommandLine(customParameters);
            // Empty parts are skipped, so no stray spaces appear. For example, VM args
            // -XX:+UseG1GC, heap 256m, main class com.x.Main and no tail give -XX:+UseG1GC
            // followed by the encoded -Xms256m … com.x.Main.
            return string.Join(" ", new[] { options, command, tail }.Where(s => !string.IsNullOrEmpty(s)));
        }

        private ushort ReadMachineType(string executablePath)
        {
            try
            {
                using (var stream = _fileSystem.OpenFileForRead(executablePath))
                using (var reader = new BinaryReader(stream))
                {
                    // In the PE format the 32-bit value at 0x3C is the file offset of the PE
                    // signature. The 4 signature bytes are skipped, and the next 16-bit value is
                    // the COFF machine field.
                    stream.Position = 0x3C;
                    stream.Position = reader.ReadInt32() + 4;
                    return reader.ReadUInt16();
                }
            }
            catch (Exception ex)
            {
                Log.WarnFormat("Cannot read the machine type of {0}, taking it as x86: {1}", executablePath, ex.Message);
                // 0 never equals AmdMachineType, so a missing or unreadable executable makes IsX64
                // false.
                return 0;
            }
        }
    }
}
