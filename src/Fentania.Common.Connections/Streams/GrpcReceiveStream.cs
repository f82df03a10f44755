/*
 * Wraps one server-streaming call that takes an Empty request and raises OnMessageReceived for
 * each message it reads. OpenAsync starts the call and waits for the headers, and StartReceiving
 * launches the read loop. CloseAsync cancels the call and returns the loop's task, which completes
 * after onEnded has run.
 */
using Google.Protobuf.WellKnownTypes;

using Grpc.Core;

using System;
using System.Threading;
using System.Threading.Tasks;



namespace Fentania.Common.Connections.Streams
{
    public sealed class GrpcReceiveStream<T>
        : GrpcStreamBase
    {
        private readonly Func<Empty, CallOptions, AsyncServerStreamingCall<T>> openCall;

        private AsyncServerStreamingCall<T> call;
        private CancellationTokenSource     closing;
        private Task                        receiving = Task.CompletedTask;

        public GrpcReceiveStream(Func<Empty, CallOptions, AsyncServerStreamingCall<T>> openCall)
            => this.openCall = openCall;

        public EventHandler<T> OnMessageReceived { get; set; }

        internal override async Task OpenAsync(CancellationToken token)
        {
            closing = new();
            // The call is bound to the closing token, not to the token argument; that token only
            // limits the wait for headers, and only CloseAsync cancels the call.
            call    = openCall(new(), new(cancellationToken: closing.Token));

            await call.ResponseHeadersAsync.WaitAsync(token).ConfigureAwait(false);
        }

        internal override void StartReceiving(Action<Exception> onEnded)
            => receiving = ReceiveAsync(onEnded);

        private async Task ReceiveAsync(Action<Exception> onEnded)
        {
            Exception error = null;

            // Any failure, including the cancellation caused by CloseAsync, is caught here so the
            // call is still disposed and onEnded still runs.
            try
            {
                await foreach (T message in call.ResponseStream.ReadAllAsync().ConfigureAwait(false))
                    OnMessageReceived?.Invoke(this, message);
            }
            catch (Exception exception)
            {
                error = exception;
            }

            call.Dispose();

            onEnded(error);
        }

        internal override Task CloseAsync()
        {
            closing?.Cancel();

            // This is the completed default task if StartReceiving was never called.
            return receiving;
        }
    }
}
