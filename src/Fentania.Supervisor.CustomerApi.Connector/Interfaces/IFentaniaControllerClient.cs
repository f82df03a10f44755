/*
 * Describes the client for Fentania records: a FentaniaEvent stream, a list call answered with
 * GetLowpadsResponse, and unary gRPC calls to update, cancel waiting and emergency stop, each
 * answered with a FentaniaProto.
 */
using Fentania.Common.Connections.Clients;
using Fentania.Common.Connections.Streams;
using Fentania.Supervisor.CustomerApi.Protos.V3;

namespace Fentania.Supervisor.CustomerApi.Connector.Interfaces
{
    public interface IFentaniaControllerClient : IControllerClient
    {
        GrpcReceiveStream<FentaniaEvent> EventStream { get; }

        /// <summary>
        /// The request is optional and defaults to null.
        /// </summary>
        Grpc.Core.AsyncUnaryCall<GetLowpadsResponse> GetLowpadsAsync(GetLowpadsRequest request = null);
        Grpc.Core.AsyncUnaryCall<FentaniaProto> UpdateFentaniaAsync(UpdateFentaniaRequest request);
        Grpc.Core.AsyncUnaryCall<FentaniaProto> CancelWaitingAsync(CancelWaitingRequest request);
        Grpc.Core.AsyncUnaryCall<FentaniaProto> EmergencyStopAsync(EmergencyStopRequest request);
    }
}
