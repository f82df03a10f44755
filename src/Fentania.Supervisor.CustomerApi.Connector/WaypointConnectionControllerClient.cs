/*
 * Forwards waypoint connection listing to the generated client with null headers and a deadline 60
 * seconds after each call. This client has no event stream and does not implement
 * IControllerClient.
 */
using Fentania.Supervisor.CustomerApi.Connector.Interfaces;
using Fentania.Supervisor.CustomerApi.Protos.V3;

using Grpc.Net.Client;



namespace Fentania.Supervisor.CustomerApi.Connector
{
    internal sealed class WaypointConnectionControllerClient
        : WaypointConnectionController.WaypointConnectionControllerClient
        , IWaypointConnectionControllerClient
    {
        public WaypointConnectionControllerClient(
            GrpcChannel grpcChannel
        ) : base(grpcChannel) { }

        #region IWaypointConnectionControllerClient

        /// <summary>
        /// The request is passed on as given; a null request is not replaced.
        /// </summary>
        public Grpc.Core.AsyncUnaryCall<GetWaypointConnectionsResponse> GetWaypointConnectionsAsync(GetWaypointConnectionsRequest request)
            => GetWaypointConnectionsAsync(
                request,
                null,
                SupervisorCustomerApi.Deadline);

        #endregion IWaypointConnectionControllerClient
    }
}
