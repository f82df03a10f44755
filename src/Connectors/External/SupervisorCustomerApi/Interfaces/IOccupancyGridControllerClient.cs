/*
 * Abstracts the occupancy-grid gRPC call behind an interface whose request argument may be
 * omitted.
 */
using Grpc.Core;
using Fentania.Supervisor.CustomerApi.Protos.V3;

namespace Fentania.Supervisor.CustomerApi.Connector.Interfaces;

public interface IOccupancyGridControllerClient
{
    /// <summary>
    /// Null or omitted requests are allowed; the implementation substitutes an empty request.
    /// </summary>
    public AsyncUnaryCall<GetOccupancyGridsResponse> GetOccupancyGridsAsync(GetOccupancyGridsRequest request = null);
}
