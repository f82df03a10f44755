using System;
using System.Threading;
using System.Threading.Tasks;



namespace Fentania.Common.Connections.Streams
{
    public abstract class GrpcStreamBase
    {
        // Starts the call and returns once the server sent its response headers.
        internal abstract Task OpenAsync(CancellationToken token);

        // Reads the stream until it ends; then calls onEnded with the error, if any.
        internal abstract void StartReceiving(Action<Exception> onEnded);

        internal abstract Task CloseAsync();
    }
}
