/*
 * Lists waypoint connections through one unary gRPC call, with no event stream and no
 * IControllerClient base.
 */
using Fentania.Supervisor.CustomerApi.Protos.V3;

namespace Fentania.Supervisor.CustomerApi.Connector.Interfaces
{
    public interface IWaypointConnectionControllerClient
    {
        Grpc.Core.AsyncUnaryCall<GetWaypointConnectionsResponse> GetWaypointConnectionsAsync(GetWaypointConnectionsRequest request);
    }
}
