/*
 * Adapts the generated payload-pose-name gRPC client to its interface, so each call carries the
 * shared SupervisorCustomerApi deadline.
 */
using Grpc.Core;
using Grpc.Net.Client;
using Fentania.Supervisor.CustomerApi.Connector.Interfaces;
using Fentania.Supervisor.CustomerApi.Protos.V3;

namespace Fentania.Supervisor.CustomerApi.Connector;

internal class PayloadPoseNameControllerClient(GrpcChannel channel) : PayloadPoseNameController.PayloadPoseNameControllerClient(channel), IPayloadPoseNameControllerClient
{
    public AsyncUnaryCall<GetPayloadPoseNamesResponse> GetPayloadPoseNamesAsync(GetPayloadPoseNamesRequest request)
    {
        // The named deadline argument routes to the generated overload; the returned call is left
        // for the caller to await and dispose.
        return GetPayloadPoseNamesAsync(request, deadline: SupervisorCustomerApi.Deadline);
    }
}
