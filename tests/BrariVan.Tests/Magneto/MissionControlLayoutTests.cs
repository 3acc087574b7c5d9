/*
 * Checks how mission control's layout storage reads its layout back through the toolbar: with
 * nothing stored it yields an empty layout, and a failed toolbar read faults the returned task.
 * Both outside dependencies of the storage are RealProxy implementations. Toolbar answers the
 * write and read calls from one string field. TempFileSystem passes file system calls through to
 * the real FileSystem but points the temp path at a folder made for this test instance. xUnit
 * builds a new instance for each test, so each test gets its own folder, which Dispose removes.
 */
using System;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Infrastructure.Serializers;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.Contracts.Layout;
using GarlaTro.Magneto.MissionControl.Layout;
using GarlaTro.Magneto.MissionControl.ToolbarIntegration;
using Xunit;

namespace BrariVan.Tests.Magneto
{
    /// <summary>
    /// Mission control's layout, kept by the toolbar as one document (the registration hands the
    /// storage the data-contract serializer).
    /// </summary>
    public class MissionControlLayoutTests : IDisposable
    {
        /// <summary>The toolbar side: keeps the last layout written; nothing else is called.</summary>
        private sealed class Toolbar : RealProxy
        {
            /// <summary>
            /// Holds the last string passed to WriteMissionControlLayout. It stays null until a
            /// write, and a read returns that null.
            /// </summary>
            public string Stored;
            /// <summary>
            /// When set, a read faults with this exception instead of returning Stored.
            /// </summary>
            public Exception ReadFailure;

            public Toolbar() : base(typeof(IToolbarControllerProxy)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object result;
                switch (call.MethodName)
                {
                    // Any other method name throws, so the test fails if the storage calls
                    // anything else on the toolbar.
                    case "WriteMissionControlLayout":
                        Stored = (string)call.Args[0];
                        result = Task.FromResult(true);
                        break;
                    case "ReadMissionControlLayout":
                        // The result goes through a TaskCompletionSource so that a failure reaches
                        // the caller as a faulted task, not as an exception thrown by the call
                        // itself.
                        var read = new TaskCompletionSource<string>();
                        if (ReadFailure != null) read.SetException(ReadFailure); else read.SetResult(Stored);
                        result = read.Task;
                        break;
                    default:
                        throw new InvalidOperationException("unexpected call " + call.MethodName);
                }
                // A ReturnMessage with no out arguments hands result to the caller of the
                // transparent proxy as the method's return value.
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>
        /// A GUID in its plain 32-digit form makes the folder name unique per instance, so parallel
        /// tests never share files.
        /// </summary>
        private readonly string _temp = Path.Combine(Path.GetTempPath(), "mc-layout-" + Guid.NewGuid().ToString("N"));
        private readonly Toolbar _toolbar = new Toolbar();
        private readonly MissionControlLayoutStorage _storage;

        public MissionControlLayoutTests()
        {
            Directory.CreateDirectory(_temp);
            _storage = new MissionControlLayoutStorage((IToolbarControllerProxy)_toolbar.GetTransparentProxy(),
                (IFileSystem)new TempFileSystem(_temp).GetTransparentProxy(),
                new DataContractXmlSerializer(), TaskScheduler.Default);
        }

        /// <summary>
        /// Deletes the folder recursively, together with anything the storage wrote there.
        /// </summary>
        public void Dispose() => Directory.Delete(_temp, true);

        /// <summary>The machine's file system with its temp folder moved under the test's own.</summary>
        private sealed class TempFileSystem : RealProxy
        {
            private readonly string _temp;
            private readonly FileSystem _files = new FileSystem();

            public TempFileSystem(string temp) : base(typeof(IFileSystem)) { _temp = temp; }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                // Only GetTempPath is intercepted. Every other call is looked up on IFileSystem by
                // name and parameter types, so overloads resolve correctly, and then invoked on
                // the real FileSystem.
                var result = call.MethodName == nameof(IFileSystem.GetTempPath)
                    ? _temp
                    : typeof(IFileSystem).GetMethod(call.MethodName, (Type[])call.MethodSignature).Invoke(_files, call.Args);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void NothingStoredReadsAsAnEmptyLayout()
        {
            // Result blocks on the read. With Stored still null, the storage is expected to give
            // an empty layout.
            Assert.Empty(_storage.ReadAsync().Result);
        }

        [Fact]
        public void AFailedReadFaultsTheLayoutTask()
        {
            _toolbar.ReadFailure = new IOException("toolbar gone");

            // Wait wraps the fault in an AggregateException; Flatten unwraps any nesting so the
            // first inner exception carries the toolbar's message.
            var error = Assert.Throws<AggregateException>(() => _storage.ReadAsync().Wait());
            Assert.Contains("toolbar gone", error.Flatten().InnerExceptions[0].ToString());
        }
    }
}
