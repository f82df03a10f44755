/*
 * Wraps the generated occupancy-grid gRPC client so each call through the interface carries the
 * shared SupervisorCustomerApi deadline.
 */
using Grpc.Core;
using Grpc.Net.Client;
using Fentania.Supervisor.CustomerApi.Connector.Interfaces;
using Fentania.Supervisor.CustomerApi.Protos.V3;

namespace Fentania.Supervisor.CustomerApi.Connector;

internal sealed class OccupancyGridControllerClient(GrpcChannel grpcChannel) : OccupancyGridController.OccupancyGridControllerClient(grpcChannel), IOccupancyGridControllerClient
{
    public AsyncUnaryCall<GetOccupancyGridsResponse> GetOccupancyGridsAsync(GetOccupancyGridsRequest request = null)
    {
        // A null request becomes an empty one, so callers may omit it.
        request ??= new GetOccupancyGridsRequest();

        // The named deadline argument selects the generated overload rather than this method, so
        // there is no recursion.
        return GetOccupancyGridsAsync(request, deadline: SupervisorCustomerApi.Deadline);
    }
}
