/*
 * Connects this process to a main toolbar over two anonymous pipes whose handles come from
 * command-line arguments, and passes messages both ways. Initialize opens the inbound and outbound
 * client streams and starts a background loop that reads messages and raises OnMessage for each
 * one. Restart and SendApps write messages to the outbound stream. Dispose cancels the loop's
 * token and then disposes both streams.
 */
using System;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.Lite;
using BrariVan.Toolbar.Lite.Services.StartupParametersProvider;

namespace BrariVan.Toolbar.Lite.Services
{
    /// <inheritdoc />
    public class MainToolbarClient : IDisposable, IMainToolbarClient
    {
        /// <inheritdoc />
        public event Action<LiteMessage> OnMessage = message => { };

        private static readonly global::Common.Logging.ILog Log = global::Common.Logging.LogManager.GetLogger<MainToolbarClient>();
        private readonly ILiteCommandLineArgumentsProvider _argumentsProvider;
        /// <summary>
        /// Its token is used by the read loop, and Dispose cancels it to end that loop.
        /// </summary>
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();

        private PipeStream _pipeStreamIn;
        private PipeStream _pipeStreamOut;

        public MainToolbarClient(ILiteCommandLineArgumentsProvider argumentsProvider)
        {
            _argumentsProvider = argumentsProvider;
        }

        /// <inheritdoc />
        public void Initialize()
        {
            var inputHandle = _argumentsProvider.LiteCommandLineArguments.PipeInHandle;
            var outputHandle = _argumentsProvider.LiteCommandLineArguments.PipeOutHandle;

            // If either handle is missing, no streams are created, so nothing is listened to and
            // later sends do nothing.
            if (string.IsNullOrEmpty(inputHandle) || string.IsNullOrEmpty(outputHandle))
            {
                Log.Error("PipeInHandle or PipeOutHandle is empty, there is no connection between tblite and main toolbar.");
                return;
            }

            _pipeStreamIn  = new AnonymousPipeClientStream(PipeDirection.In,  inputHandle);
            _pipeStreamOut = new AnonymousPipeClientStream(PipeDirection.Out, outputHandle);

            // The listening task is started without being awaited, so Initialize returns at once.
            TaskHelper.IgnoreAwait(Task.Run(async () =>
            {
                while (true)
                {
                    // The read is wrapped with the cancellation token so that Dispose can end a
                    // pending wait.
                    var message = await TaskHelper.WithWaitCancellation(
                        ToolbarLiteHelper.ReadMessage(_pipeStreamIn),
                        _cts.Token,
                        null);

                    // A null message is treated as the end of the stream and stops the loop.
                    if (message == null)
                    {
                        Log.Debug("Read stream to the end");
                        break;
                    }

                    Log.Debug($"Recieve message {message.MessageType} from main toolbar");

                    // Handler exceptions are logged and not rethrown, so one failing message does
                    // not stop the loop.
                    try
                    {
                        OnMessage(message);
                    }
                    catch (Exception ex)
                    {
                        Log.Error($"Exception while handling message {message.MessageType} from main toolbar", ex);
                    }
                }
            }, _cts.Token), Log, "Exception while listen main toolbar pipe");
        }

        /// <inheritdoc />
        public void Restart() =>
            SendMessage(new LiteMessage { MessageType = LiteMessageType.Restart });

        /// <inheritdoc />
        public void SendApps(string[] appKeys) =>
            SendMessage(new LiteMessage { MessageType = LiteMessageType.Apps, AppKeys = appKeys });

        private void SendMessage(LiteMessage message)
        {
            // This is null when Initialize was not called or the handles were missing.
            if (_pipeStreamOut == null)
                return;

            ToolbarLiteHelper.WriteMessage(_pipeStreamOut, message);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Cancelling comes before disposing the streams, so the loop's pending wait is ended
            // first.
            _cts.Cancel();
            _cts.Dispose();

            _pipeStreamIn?.Dispose();
            _pipeStreamOut?.Dispose();
        }
    }
}
