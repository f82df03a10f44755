/*
 * Exposes only a stream of WorldEvent messages on top of IControllerClient, with no unary calls.
 */
using Fentania.Common.Connections.Clients;
using Fentania.Common.Connections.Streams;
using Fentania.Supervisor.CustomerApi.Protos.V3;

namespace Fentania.Supervisor.CustomerApi.Connector.Interfaces
{
    public interface IWorldControllerClient : IControllerClient
    {
        GrpcReceiveStream<WorldEvent> EventStream { get; }
    }
}
