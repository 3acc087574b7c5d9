/*
 * Tests named-pipe communication with a challenge and a reversed echo. On the host side,
 * Initialize creates a single-instance, message-mode server pipe under a new GUID-based name and
 * writes that name into CheckIpcParams. PerformCheck then waits for a connection, sends a new GUID
 * as a line and requires the reply to be that text reversed. The client side takes the name in
 * IsCheckRequired, which must run before Launch, then connects, reads the line and writes it back
 * reversed.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.IpcChecker.IpcChecks.Components
{
    internal class NamedPipesIpcChecker : IComponentIpcChecker, IComponentHostIpcChecker
    {
        private static readonly ILog Log = LogManager.GetLogger<NamedPipesIpcChecker>();
        /// <summary>
        /// Server end of the pipe, created in Initialize and used by PerformCheck; it stays null on
        /// the client side and is null again after Dispose.
        /// </summary>
        private NamedPipeServerStream _pipeServerStream;
        /// <summary>
        /// Used by both roles: Initialize sets it on the host and IsCheckRequired sets it on the
        /// client, so each role must call that method first.
        /// </summary>
        private string _namedPipeName;

        public string Name => "named_pipe";

        Task IComponentHostIpcChecker.Initialize(CheckIpcParams checkIpcParams)
        {
            _namedPipeName = $"namedPipeName-{Guid.NewGuid()}";
            checkIpcParams.NamedPipeName = _namedPipeName;
            // With at most one server instance, a single client can connect to this name, and
            // asynchronous options let BeginWaitForConnection run without blocking a thread.
            _pipeServerStream = new NamedPipeServerStream(
                _namedPipeName,
                PipeDirection.InOut,
                1,
                PipeTransmissionMode.Message,
                PipeOptions.Asynchronous
            );

            return TaskHelper.CompletedTask;
        }

        async Task IHostIpcChecker.PerformCheck(CancellationToken cancellationToken)
        {
            Log.Info($"Waiting NamedPipeServerStream {_namedPipeName} for connection");
            // Wraps the Begin/End wait pair in an awaitable Task; the token goes through
            // WithWaitCancellation here and on each later wait.
            await Task.Factory.FromAsync(_pipeServerStream.BeginWaitForConnection, _pipeServerStream.EndWaitForConnection, null)
                .WithWaitCancellation(cancellationToken);
            Log.Info("NamedPipeServerStream successfully connected");

            var reader = new StreamReader(_pipeServerStream);
            // AutoFlush pushes each line into the pipe at once, so the client is not left waiting
            // for data held in the writer's buffer.
            var writer = new StreamWriter(_pipeServerStream) { AutoFlush = true };

            var sendingMessage = Guid.NewGuid().ToString();
            Log.Info($"Sending message {sendingMessage} by named pipe");
            await writer.WriteLineAsync(sendingMessage).WithWaitCancellation(cancellationToken);

            Log.Info("Reading data from named pipe");
            var receivedMessage = await reader.ReadLineAsync().WithWaitCancellation(cancellationToken);

            // For example, sending "abc-12" expects "21-cba"; any other reply fails the check by
            // throwing.
            var expectedMessage = ReverseString(sendingMessage);
            if (!receivedMessage.Equals(expectedMessage))
            {
                throw new Exception($"Response message is not correct. Expected \"{expectedMessage}\". Actual: \"{receivedMessage}\"");
            }
            Log.Info($"Message \"{receivedMessage}\" was successfully read from named pipe.");
        }

        bool IComponentClientIpcChecker.IsCheckRequired(CheckIpcParams checkIpcParams)
        {
            // A missing or empty name means the host has not set up this check, so the client
            // skips it.
            if (string.IsNullOrEmpty(checkIpcParams.NamedPipeName))
                return false;

            _namedPipeName = checkIpcParams.NamedPipeName;
            return true;
        }

        async Task IClientIpcChecker.Launch(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            Log.Info($"Creating NamedPipeClientStream with {_namedPipeName} name");
            using (var namedPipe = new NamedPipeClientStream(
                ".",
                _namedPipeName,
                PipeDirection.InOut,
                PipeOptions.Asynchronous,
                System.Security.Principal.TokenImpersonationLevel.None,
                HandleInheritability.None))
            {
                cancellationToken.ThrowIfCancellationRequested();
                Log.Info("Waiting to connection using NamedPipeClientStream");
                // Connect blocks this thread and does not watch the token; it throws if the server
                // is not reached within 20 seconds, and the token is checked again once it
                // returns.
                namedPipe.Connect((int)TimeSpan.FromSeconds(20).TotalMilliseconds);
                Log.Info("NamedPipeClientStream successfully connected");
                cancellationToken.ThrowIfCancellationRequested();

                var reader = new StreamReader(namedPipe);
                var writer = new StreamWriter(namedPipe) { AutoFlush = true };

                Log.Info("Waiting to get message from StreamReader over NamedPipeClientStream");
                var message = await reader.ReadLineAsync();

                cancellationToken.ThrowIfCancellationRequested();
                Log.Info($"Get message \"{message}\" from pipe. Sending reversed message");
                // The reply has no line ending; the host's ReadLineAsync returns it when the pipe
                // closes at the end of this using block.
                await writer.WriteAsync(ReverseString(message));
            }
            Log.Info("NamedPipeClientStream successfully send message");
        }

        private string ReverseString(string source)
        {
            return new string(source.Reverse().ToArray());
        }

        public void Dispose()
        {
            _pipeServerStream?.Dispose();
            _pipeServerStream = null;
        }
    }
}
