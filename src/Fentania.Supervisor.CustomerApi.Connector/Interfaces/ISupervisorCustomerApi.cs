/*
 * Groups one client per resource behind a single connection object that the caller connects,
 * watches through connection callbacks, and then disconnects or disposes asynchronously.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Fentania.Common.Connections.Connectors;

namespace Fentania.Supervisor.CustomerApi.Connector.Interfaces
{
    public interface ISupervisorCustomerApi : IAsyncDisposable
    {
        /// <summary>
        /// These are settable delegate properties rather than events, so a plain assignment
        /// replaces any handler already set.
        /// </summary>
        EventHandler OnConnectionLost { get; set; }
        EventHandler OnConnected { get; set; }

        IAlertControllerClient Alerts { get; set; }
        IAssignmentControllerClient Assignments { get; set; }
        IFentaniaControllerClient Lowpads { get; set; }
        IFentaniaTypeControllerClient FentaniaTypes { get; set; }
        IPayloadControllerClient Payloads { get; set; }
        IPayloadTypeControllerClient PayloadTypes { get; set; }
        IEntityInstanceControllerClient EntityInstances { get; set; }
        IExternalObjectControllerClient ExternalObjects { get; set; }
        IExternalObjectTypeControllerClient ExternalObjectTypes { get; set; }
        IWaypointConnectionControllerClient WaypointConnections { get; set; }
        IWorldControllerClient Worlds { get; set; }

        /// <summary>
        /// This is the preferred overload. It takes GrpcConnectionOptions and an optional
        /// cancellation token, while the URL and credential overloads below are alternatives.
        /// </summary>
        void Connect(GrpcConnectionOptions grpcConnectionOptions, CancellationToken token = default);

        [Obsolete("Replaced by Connect")]
        Task ConnectAsync(string supervisorUrl, string username, string password);
        void Connect(string supervisorUrl, string username, string password);

        Task DisconnectAsync();
    }
}
