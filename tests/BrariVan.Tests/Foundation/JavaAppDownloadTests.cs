/*
 * Runs the toolbar's own HTTP download stack against an HttpListener on a free loopback port,
 * started by each test instance and served by a background loop that builds every answer from the
 * request it received. The constructor wires the client chain once: HTTP client factory, then
 * download request invoker, then download service client with a hash checker. Each test builds a
 * fresh file download service or JNLP client on top of that chain. The server records every
 * request in a list, which the tests compare afterwards to see which URLs were fetched and which
 * ones were sent as conditional requests. Other tests parse JNLP text directly and launch a Java
 * runtime through a fake package that captures the command line it would start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.DataAccess.DownloadService;
using BrariVan.Toolbar.DataAccess.Http.DownloadService;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Compression;
using BrariVan.Toolbar.Foundation.Configuration.Locations;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Runtime;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.ProcessLauncher;
using BrariVan.Toolbar.Foundation.Model.Packages;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp.Serialization;
using BrariVan.Toolbar.Foundation.Model.Download;
using BrariVan.Toolbar.Foundation.Model.Progress;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Xunit;
using JsonSerializer = BrariVan.Toolbar.Foundation.Serialization.JsonSerializer;

namespace BrariVan.Tests.Foundation
{
    // A Java app's JNLP and resources, and plain file downloads, fetched by the toolbar's own
    // download stack (file download service, download service client, request invoker, HTTP
    // client factory) from a listener on 127.0.0.1 that answers from the request it got.
    public class JavaAppDownloadTests : IDisposable
    {
        private readonly HttpListener _server;
        private readonly Uri _baseUri;
        /// <summary>
        /// A unique folder for each test instance, so downloads from different tests never share
        /// files; Dispose deletes it.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "jnlp-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Written by Serve on a pool thread while the tests read it, so both sides lock the list.
        /// </summary>
        private readonly List<string> _requests = new List<string>();
        private readonly ToolbarContext _toolbarContext = new ToolbarContext();
        private readonly IDownloadServiceClient _downloadServiceClient;
        private readonly FileSystem _fileSystem = new FileSystem();
        /// <summary>
        /// Filled by BandwidthRecorder through the statistics decorator, one entry for each measure
        /// the decorator reports.
        /// </summary>
        private readonly List<double> _bandwidths = new List<double>();
        /// <summary>
        /// Read by Serve on every .jnlp request, so a test can change it before it starts a
        /// download.
        /// </summary>
        private string _jnlpContentType = "application/x-java-jnlp-file";

        public JavaAppDownloadTests()
        {
            // Binding to port 0 lets the OS choose a free port; the probe is read and stopped so
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _baseUri = new Uri($"http://127.0.0.1:{port}/");
            _server = new HttpListener();
            // HttpListener prefixes must end in '/', and the Uri built from the base string
            // already has one.
            _server.Prefixes.Add(_baseUri.ToString());
            _server.Start();
            // Not awaited: the loop runs until the listener is closed in Dispose.
            Task.Run(Serve);

            // No environment: the JNLP's codebase is matched against no toolbar server.
            _toolbarContext.UpdateLocation(new LocationDetails("TEST", default(LocationTier), _baseUri.ToString(), _baseUri.ToString(), null, null));
            // The logging factory passes the inner handler through unchanged and the certificate
            // hooks do nothing, so requests go straight to the listener.
            var httpClientFactory = new HttpClientFactory(new PassThroughLogging(), _toolbarContext, new RetryHandlerFactory(),
                new WebRequestHandlerFactory(new CookieCache()), new CookieUpdateHandlerFactory(new CommonCookieUpdater(new CookieCache(), new ICookieChangeListener[0])),
                () => new JsonSerializer(), new TestVersion(), new NoCertificateExceptions());
            // The invoker depends on the same context whose location points at the listener.
            var invoker = new DownloadRequestInvoker(httpClientFactory, new DownloadContentFactory(new MediaTypeConverter()), _toolbarContext);
            _downloadServiceClient = new DownloadServiceClient(invoker, new ContentHashChecker());
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // Closing the listener makes the pending GetContextAsync fail, and Serve then returns.
            _server.Close();
            // An IOException during cleanup is ignored, so a leftover file cannot fail the test.
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }

        // The JNLP names its codebase from the request's own address; a resource answers with its
        // path and version; a conditional request (If-Modified-Since) is answered 304.
        private async Task Serve()
        {
            while (_server.IsListening)
            {
                HttpListenerContext context;
                // Any failure while waiting for a request, including the one caused by Close, ends
                // the loop.
                try { context = await _server.GetContextAsync(); }
                catch (Exception) { return; }
                var request = context.Request;
                // The " conditional" suffix marks a request that carried If-Modified-Since; the
                // tests compare these exact strings.
                lock (_requests) _requests.Add(request.Url.PathAndQuery + (request.Headers["If-Modified-Since"] != null ? " conditional" : ""));
                var response = context.Response;
                string body;
                // AbsolutePath leaves out the query, so a JNLP URL that carries a query is still
                // recognised.
                if (request.Url.AbsolutePath.EndsWith(".jnlp"))
                {
                    response.ContentType = _jnlpContentType;
                    var codebase = new Uri(request.Url, ".");
                    // The body starts with whitespace before the XML declaration, and the package
                    // test still expects it to parse.
                    body = "  <?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
                           $"<jnlp spec=\"1.0+\" codebase=\"{codebase}\" href=\"app.jnlp\">" +
                           "<resources><j2se version=\"1.8+\" max-heap-size=\"512m\" java-vm-args=\"\"/><jar href=\"/lib/app.jar\" version=\"1.2\"/><property name=\"env\" value=\"test\"/></resources>" +
                           "<resources os=\"Windows\" arch=\"x86_64\"><nativelib href=\"native/win64.zip?build=7\"/></resources>" +
                           "<resources os=\"Windows\" arch=\"x86\"><nativelib href=\"native/win32.zip\"/></resources>" +
                           "<resources os=\"Mac OS X\"><jar href=\"lib/mac.jar\"/></resources>" +
                           "<application-desc main-class=\"com.example.Main\"><argument>-mode</argument><argument>desk</argument></application-desc></jnlp>";
                }
                else if (request.Headers["If-Modified-Since"] != null)
                {
                    // The 304 goes out with no body; continue skips the shared body-writing steps
                    // below.
                    response.StatusCode = 304;
                    response.Close();
                    continue;
                }
                else
                {
                    response.ContentType = "application/octet-stream";
                    // A fixed Last-Modified in RFC 1123 form ("R"), so the client has a date it
                    // can send back later as If-Modified-Since.
                    response.Headers[HttpResponseHeader.LastModified] = new DateTime(2020, 5, 1, 10, 0, 0, DateTimeKind.Utc).ToString("R");
                    // Echoing the path and query lets each test tell which URL produced the
                    // content of a given file.
                    body = "content of " + request.Url.PathAndQuery;
                }

                var bytes = Encoding.UTF8.GetBytes(body);
                // The length is set before anything is written to OutputStream.
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
        }

        /// <summary>
        /// The decorator wraps the real service and passes its bandwidth measures to the recorder
        /// that fills _bandwidths.
        /// </summary>
        private IFileDownloadService CreateFileDownloadService() =>
            new RecordDownloadStatisticsDecorator(new FileDownloadService(_downloadServiceClient, new SubProgressProvider(), _fileSystem), new BandwidthRecorder(_bandwidths));

        private JnlpServiceClient CreateJnlpServiceClient() =>
            new JnlpServiceClient(_toolbarContext, CreateJnlpDeserializer(), CreateFileDownloadService(), _downloadServiceClient,
                new SubProgressProvider(), _fileSystem, new PathService(null), new CompressionService_Win(_fileSystem), null);

        private static JnlpDeserializer CreateJnlpDeserializer() =>
            new JnlpDeserializer(
                new ResourceXmlDeserializer(new J2SeXmlDeserializer(), new JarXmlDeserializer(), new NativeLibXmlDeserializer(), new PropertyXmlDeserializer()),
                new ApplicationDescriptionDtoXmlDeserializer());

        [Fact]
        public async Task Java_package_download_fetches_the_jnlp_and_the_resources_that_suit_a_64_bit_windows_runtime()
        {
            // The JNLP URL lies under /apps/, so that is the codebase the server writes into the
            // document.
            var package = await CreateJnlpServiceClient().DownloadJavaPackage(new Uri(_baseUri, "apps/app.jnlp").ToString(), _folder, true, new Progress<int>(), CancellationToken.None);

            var jnlp = package.JnlpDto;
            Assert.Equal("com.example.Main", jnlp.ApplicationDescription.MainClass);
            Assert.Equal(new[] { "-mode", "desk" }, jnlp.ApplicationDescription.Arguments);
            var j2Se = jnlp.Resources.OfType<IJ2SeResourceDto>().Single();
            Assert.Equal("512m", j2Se.MaxHeapSize);
            // The empty java-vm-args attribute comes back as null rather than as an empty string.
            Assert.Null(j2Se.JavaVmArgs);
            Assert.Equal("test", jnlp.Resources.OfType<IPropertyResourceDto>().Single().Value);
            // The href keeps its query string, while the x86 native library and the Mac JAR are
            // dropped.
            Assert.Equal(new[] { "native/win64.zip?build=7" }, jnlp.Resources.OfType<INativeLibResourceDto>().Select(n => n.Href));

            // Codebases outside the toolbar's servers get their own escaped sub-folder; a JAR's
            // file name carries its version.
            Assert.Equal(Path.Combine(_folder, new PathService(null).EscapePathPart(new Uri(_baseUri, "apps/").ToString())), package.TargetDirectory);
            // The downloaded path keeps the lib sub-folder of the href, and the file name gets the
            // version as a prefix.
            Assert.Equal(new[] { @"lib\1.2app.jar" }, package.DownloadedResources);
            // The server content shows the version was sent as a version-id query parameter,
            // although the href had no query.
            Assert.Equal("content of /apps/lib/app.jar?version-id=1.2", File.ReadAllText(Path.Combine(package.TargetDirectory, @"lib\1.2app.jar")));
            // The native library is stored under its path without the "?build=7" query, while the
            // request itself kept it.
            Assert.Equal("content of /apps/native/win64.zip?build=7", File.ReadAllText(Path.Combine(package.TargetDirectory, "native/win64.zip")));
            // The JNLP document itself is saved next to its resources.
            Assert.True(File.Exists(Path.Combine(package.TargetDirectory, "app.jnlp")));
            lock (_requests)
                Assert.Equal(new[] { "/apps/app.jnlp", "/apps/lib/app.jar?version-id=1.2", "/apps/native/win64.zip?build=7" }, _requests.OrderBy(r => r));
        }

        [Fact]
        public async Task A_jnlp_served_under_another_media_type_is_refused()
        {
            // Set before the client is created, so Serve labels the JNLP response as HTML.
            _jnlpContentType = "text/html";

            var ex = await Assert.ThrowsAsync<ApplicationException>(() =>
                CreateJnlpServiceClient().DownloadJavaPackage(new Uri(_baseUri, "apps/app.jnlp").ToString(), _folder, true, new Progress<int>(), CancellationToken.None));

            Assert.Contains("Unexpected jnlp media type", ex.Message);
            // The refusal happens right after the JNLP response, so no resource is requested.
            lock (_requests) Assert.Equal(new[] { "/apps/app.jnlp" }, _requests);
        }

        [Fact]
        public void Jnlp_parsing_rejects_a_document_that_is_not_xml_and_marks_resources_by_their_os_and_arch()
        {
            // Unclosed XML is reported as an ApplicationException rather than as the XML parser's
            // own exception.
            Assert.Throws<ApplicationException>(() => CreateJnlpDeserializer().Deserialize("<jnlp><resources>"));

            // An empty codebase attribute becomes a null Codebase.
            var dto = CreateJnlpDeserializer().Deserialize("<jnlp codebase=\"\"><resources arch=\"amd64\"><jar href=\"a.jar\"/></resources><application-desc main-class=\"M\"/></jnlp>");
            Assert.Null(dto.Codebase);
            var jar = dto.Resources.OfType<IJarResourceDto>().Single();
            // The resources block has no os attribute, and the jar still counts as suiting
            // Windows.
            Assert.True(jar.SuitsWindows);
            // The arch value "amd64" is recognised by neither the X64 flag nor the X86 flag.
            Assert.False(jar.SuitsX64 || jar.SuitsX86);
        }

        [Fact]
        public async Task File_download_writes_the_target_then_sends_a_conditional_request_that_leaves_it_as_it_is()
        {
            var service = CreateFileDownloadService();
            var target = Path.Combine(_folder, "sub", "file.bin");
            var info = new FileDownloadInfo(new Uri(_baseUri, "files/file.bin"), target);

            // The first call has no earlier file, so the request is unconditional and the body
            // becomes the target.
            var first = await service.DownloadAsync(info, CancellationToken.None);
            Assert.Equal(DownloadStatus.Ok, first.Status);
            Assert.Equal("content of /files/file.bin", File.ReadAllText(target));
            // A successful download records exactly one bandwidth measure.
            Assert.Single(_bandwidths);

            // The second call repeats the same info; the server answers its If-Modified-Since
            // request with 304.
            var second = await service.DownloadAsync(info, CancellationToken.None);
            Assert.Equal(DownloadStatus.NotModified, second.Status);
            Assert.Equal("content of /files/file.bin", File.ReadAllText(target));
            lock (_requests) Assert.Equal(new[] { "/files/file.bin", "/files/file.bin conditional" }, _requests);
            // The temporary files are deleted in the background.
            for (var i = 0; i < 50 && Directory.GetFiles(Path.GetDirectoryName(target)).Length > 1; i++)
                await Task.Delay(100);
            Assert.Single(Directory.GetFiles(Path.GetDirectoryName(target)));
        }

        [Fact]
        public async Task File_download_with_a_wrong_hash_fails_and_leaves_no_target()
        {
            var target = Path.Combine(_folder, "hashed.bin");
            // The SHA-256 of the text "other", in Base64, which cannot match the served body.
            var wrongHash = new ContentHash("SHA-256", Convert.ToBase64String(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("other"))));
            var info = new FileDownloadInfo(new Uri(_baseUri, "files/hashed.bin"), target, hash: wrongHash);

            var ex = await Assert.ThrowsAsync<ApplicationException>(() => CreateFileDownloadService().DownloadAsync(info, CancellationToken.None));

            Assert.Contains("Content hash is not equal", ex.Message);
            // A hash mismatch leaves no file at the target path.
            Assert.False(File.Exists(target));
            // No bandwidth is recorded for a failed download.
            Assert.Empty(_bandwidths);
        }

        [Fact]
        public async Task The_runtime_starts_the_package_main_class_with_its_jars_settings_and_the_launch_parameters()
        {
            // The property value contains a space, which shows how the runtime quotes a -D
            // argument.
            var jnlp = CreateJnlpDeserializer().Deserialize(
                "<jnlp><resources><j2se version=\"1.8\" initial-heap-size=\"64m\" max-heap-size=\"512m\" java-vm-args=\"-Dsun.java2d.d3d=false\"/>" +
                "<property name=\"env\" value=\"prod site\"/></resources><application-desc main-class=\"com.example.Main\"><argument>-mode</argument></application-desc></jnlp>");
            // Built by hand, with two JARs and a code directory, so no download is needed.
            var package = new JavaPackage(jnlp, new[] { @"lib\1.2app.jar", "b.jar" }, "/apps/code");
            var runtimePackage = new RuntimePackage();
            var started = new List<IProcess>();
            // The fake package captures the StartAsync arguments instead of starting a process.
            var runtime = new JavaRuntimeFactory(() => _fileSystem, new Output(), new Visibility(started)).Create(runtimePackage);

            // One launch parameter, a token and custom parameters; the expected command line shows
            // where each one ends up.
            var process = await runtime.LaunchApp("JAPP", package, new[] { new KeyValuePair<string, string>("user", "jo") }, null, "token",
                new Progress<IProgressStatus>(), CancellationToken.None, new PerfMonitor(), customParameters: "--direct");

            // The entry point is the package's installation directory plus bin and javaw.exe.
            Assert.Equal(Path.Combine("/opt/jre", "bin", "javaw.exe"), runtimePackage.EntryPoint);
            // Order: the JNLP VM args, then -Xms/-Xmx from the heap sizes, the quoted property,
            // the code directory as the library path, the JARs joined with ';', the main class,
            // the JNLP arguments, user="jo", and finally the custom parameters.
            Assert.Equal("-Dsun.java2d.d3d=false -Xms64m -Xmx512m \"-Denv=prod site\" -Djava.library.path=/apps/code -cp lib\\1.2app.jar;b.jar com.example.Main -mode user=\"jo\" --direct", runtimePackage.Parameters);
            // The code directory becomes the working directory, and the token is passed as
            // standard input.
            Assert.Equal(("/apps/code", "token"), (runtimePackage.WorkingDir, runtimePackage.StandardInput));
            // The fake returns a null process, and the visibility detector received that same
            // value exactly once.
            Assert.Equal(new[] { process }, started);
            Assert.False(runtime.IsX64);
        }

        private sealed class RuntimePackage : IPackage
        {
            /// <summary>
            /// Public fields so the test can read back what StartAsync was called with.
            /// </summary>
            public string EntryPoint, Parameters, WorkingDir, StandardInput;
            public string AppKey => "tb_java_runtime";
            public string LocationName => "Default";
            public string Version => "1.8";
            public string InstallationDirectory => "/opt/jre";

            public Task<IProcess> StartAsync(string entryPoint, string parameters = null, string workingDir = null, IEnumerable<KeyValuePair<string, string>> environmentVariables = null,
                string standardInput = null, bool runUnderToolbarJobObject = false, Action<StreamReader, StreamReader> standardOutputAction = null, bool createNoWindow = false)
            {
                (EntryPoint, Parameters, WorkingDir, StandardInput) = (entryPoint, parameters, workingDir, standardInput);
                return Task.FromResult<IProcess>(null);
            }

            public bool IsInstalled() => true;
            public void Uninstall() { }
        }

        private sealed class Output : IStandardOutputRedirector
        {
            public void RedirectStandardOutputToLogFile(string appKey, StreamReader output, StreamReader error) { }
        }

        private sealed class Visibility : IProcessVisibilityDetector
        {
            private readonly List<IProcess> _waited;
            public Visibility(List<IProcess> waited) => _waited = waited;
            /// <summary>
            /// Records every process it is asked to wait for and completes at once.
            /// </summary>
            public Task WaitForAppVisible(IProcess process) { _waited.Add(process); return Task.CompletedTask; }
        }

        /// <summary>
        /// Keeps only the bandwidth measures; the other statistics are ignored.
        /// </summary>
        private sealed class BandwidthRecorder : IToolbarStatisticsRecorder
        {
            private readonly List<double> _measures;
            public BandwidthRecorder(List<double> measures) => _measures = measures;
            public void Initialize() { }
            public void AddBandwidthMeasure(double bandwidthKBytesPerSecond) => _measures.Add(bandwidthKBytesPerSecond);
            public void AddLatencyMeasure(double latency) { }
            public void RecordToolbarUpdateDuration(TimeSpan duration) { }
        }

        private class PassThroughLogging : ILoggingHandlerFactory
        {
            /// <summary>
            /// Returns the inner handler unchanged, so no logging handler sits in the chain.
            /// </summary>
            public System.Net.Http.HttpMessageHandler Create(System.Net.Http.HttpMessageHandler innerHandler) => innerHandler;
        }

        private class TestVersion : IToolbarVersionProvider
        {
            public string Version => "1.0.0.1";
            public bool IsDevVersion => false;
            public Version AssemblyVersion => new Version(1, 0, 0, 1);
        }

        private class NoCertificateExceptions : ICertificateValidatorExceptions
        {
            public void IgnoreCertificateValidation(System.Net.Http.HttpRequestMessage request) { }
            public void ThrowStopOnHandshake(System.Net.Http.HttpRequestMessage request) { }
        }
    }
}
