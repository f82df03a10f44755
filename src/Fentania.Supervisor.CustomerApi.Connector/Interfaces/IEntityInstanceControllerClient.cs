/*
 * Describes the client for entity instances: an EntityInstanceEvent stream plus unary gRPC calls
 * to list and update them, with no create or delete call on this interface.
 */
using Fentania.Common.Connections.Clients;
using Fentania.Common.Connections.Streams;
using Fentania.Supervisor.CustomerApi.Protos.V3;

namespace Fentania.Supervisor.CustomerApi.Connector.Interfaces
{
    public interface IEntityInstanceControllerClient : IControllerClient
    {
        GrpcReceiveStream<EntityInstanceEvent> EventStream { get; }

        Grpc.Core.AsyncUnaryCall<GetEntityInstancesResponse> GetEntityInstancesAsync(GetEntityInstancesRequest request = null);
        Grpc.Core.AsyncUnaryCall<EntityInstanceProto> UpdateEntityInstanceAsync(UpdateEntityInstanceRequest request);
    }
}
