/*
 * Lists payload types through one unary gRPC call, with no event stream and no IControllerClient
 * base.
 */
using Fentania.Supervisor.CustomerApi.Protos.V3;

namespace Fentania.Supervisor.CustomerApi.Connector.Interfaces
{
    public interface IPayloadTypeControllerClient
    {
        Grpc.Core.AsyncUnaryCall<GetPayloadTypesResponse> GetPayloadTypesAsync(GetPayloadTypesRequest request);
    }
}
