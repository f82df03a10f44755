/*
 * Interface for the gRPC call that fetches payload pose names; a request is required.
 */
using Grpc.Core;
using Fentania.Supervisor.CustomerApi.Protos.V3;

namespace Fentania.Supervisor.CustomerApi.Connector.Interfaces;

public interface IPayloadPoseNameControllerClient
{
    AsyncUnaryCall<GetPayloadPoseNamesResponse> GetPayloadPoseNamesAsync(GetPayloadPoseNamesRequest request);
}
