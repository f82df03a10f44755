/*
 * Adapts the generated pathfinder gRPC client to IPathfinderControllerClient, adding the shared
 * SupervisorCustomerApi deadline to each path request.
 */
using Grpc.Core;
using Grpc.Net.Client;
using Fentania.Supervisor.CustomerApi.Connector.Interfaces;
using Fentania.Supervisor.CustomerApi.Protos.V3;

namespace Fentania.Supervisor.CustomerApi.Connector;

internal class PathfinderControllerClient(GrpcChannel channel) : PathfinderController.PathfinderControllerClient(channel), IPathfinderControllerClient
{
    public AsyncUnaryCall<GetPathResponse> GetPathAsync(GetPathRequest request)
    {
        // The request is forwarded as given; unlike the occupancy-grid client, no default is
        // substituted.
        return GetPathAsync(request, deadline: SupervisorCustomerApi.Deadline);
    }
}
