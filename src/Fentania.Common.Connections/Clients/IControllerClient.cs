/*
 * Exposes a client's event streams so that a connection can collect, open and read them.
 */
using Fentania.Common.Connections.Streams;

using System.Collections.Immutable;



namespace Fentania.Common.Connections.Clients
{
    public interface IControllerClient
    {
        ImmutableArray<GrpcStreamBase> EventStreams { get; }
    }
}
