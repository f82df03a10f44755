/*
 * Describes the client for alerts: a stream of AlertEvent messages plus unary gRPC calls to list,
 * create and update alerts, each returning a Grpc.Core AsyncUnaryCall that the caller awaits for
 * the response.
 */
using Fentania.Common.Connections.Clients;
using Fentania.Common.Connections.Streams;
using Fentania.Supervisor.CustomerApi.Protos.V3;

namespace Fentania.Supervisor.CustomerApi.Connector.Interfaces
{
    public interface IAlertControllerClient : IControllerClient
    {
        GrpcReceiveStream<AlertEvent> EventStream { get; }

        Grpc.Core.AsyncUnaryCall<GetAlertsResponse> GetAlertsAsync(GetAlertsRequest request);
        Grpc.Core.AsyncUnaryCall<AlertProto> CreateAlertAsync(CreateAlertRequest request);
        Grpc.Core.AsyncUnaryCall<AlertProto> UpdateAlertAsync(UpdateAlertRequest request);
    }
}
