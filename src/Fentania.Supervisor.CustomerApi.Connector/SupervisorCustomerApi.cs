/*
 * Holds one connection to the remote customer API and rejects any endpoint that does not use HTTPS
 * before connecting. A gRPC failure with status Unavailable during connect is rethrown as
 * SupervisorUnavailableException. InitializeClients builds one client per controller on the given
 * channel and stores each in a property. Each client wrapper reads Deadline when its call starts,
 * so every call gets its own time limit.
 */
using Fentania.Common.Connections.Connectors;
using Fentania.Supervisor.CustomerApi.Connector.Exceptions;
using Fentania.Supervisor.CustomerApi.Connector.Interfaces;

using Grpc.Core;
using Grpc.Net.Client;

using Microsoft.Extensions.Logging;

using System;
using System.Threading;
using System.Threading.Tasks;



namespace Fentania.Supervisor.CustomerApi.Connector
{
    internal sealed class SupervisorCustomerApi 
        : GrpcConnectionBase
        , ISupervisorCustomerApi
    {
        /// <summary>
        /// Each client property is null until InitializeClients, or a caller through the setter,
        /// assigns it.
        /// </summary>
        public IAlertControllerClient           Alerts              { get; set; }
        public IAssignmentControllerClient      Assignments         { get; set; }
        public IEntityInstanceControllerClient  EntityInstances     { get; set; }
        public IExternalObjectControllerClient  ExternalObjects     { get; set; }
        public IExternalObjectTypeControllerClient ExternalObjectTypes { get; set; }
        public IFentaniaControllerClient          Lowpads             { get; set; }
        public IFentaniaTypeControllerClient      FentaniaTypes         { get; set; }
        public IPayloadControllerClient         Payloads            { get; set; }
        public IPayloadTypeControllerClient     PayloadTypes        { get; set; }
        public IWaypointConnectionControllerClient WaypointConnections { get; set; }
        public IWorldControllerClient           Worlds              { get; set; }

        /// <summary>
        /// This is a getter, not a stored value. Each read returns UTC now plus 60 seconds, so a
        /// call started at 10:00:00 UTC gets a deadline of 10:01:00 UTC.
        /// </summary>
        internal static DateTime Deadline
            => DateTime.UtcNow.AddSeconds(60);

        internal static DateTime DownloadLogsDeadline
            => DateTime.UtcNow.AddSeconds(240);

        internal SupervisorCustomerApi(ILogger logger = null) 
            : base(logger) { }

        /// <summary>
        /// The one URL serves as both the authentication endpoint and the gRPC remote address. new
        /// Uri throws UriFormatException for a string that is not an absolute URI, and this happens
        /// before any scheme check runs.
        /// </summary>
        public void Connect(string supervisorApiUrl, string username, string password)
             => Connect(
                new GrpcConnectionOptions
                {
                    AuthenticationEndpoint  = supervisorApiUrl,
                    Username                = username,
                    Password                = password,
                    RemoteAddress           = new(supervisorApiUrl),
                });

        /// <summary>
        /// The method is marked async but awaits nothing, so the connect runs synchronously and the
        /// returned task is already complete. Any exception is stored on that task instead of being
        /// thrown from the call.
        /// </summary>
        public async Task ConnectAsync(string supervisorApiUrl, string username, string password)
            => Connect(
                new GrpcConnectionOptions
                {
                    AuthenticationEndpoint  = supervisorApiUrl,
                    Username                = username,
                    Password                = password,
                    RemoteAddress           = new(supervisorApiUrl),
                });

        public override void Connect(GrpcConnectionOptions grpcConnectionOptions, CancellationToken token = default)
        {
            if (!grpcConnectionOptions.AuthenticationEndpoint.StartsWith($"{Uri.UriSchemeHttps}://", StringComparison.OrdinalIgnoreCase))
                throw new SupervisorProtocolException(grpcConnectionOptions.AuthenticationEndpoint);

            // Uri.Scheme is normalized to lowercase, so the exact comparison still accepts an
            // upper-case scheme written in the source string.
            if (grpcConnectionOptions.RemoteAddress.Scheme != Uri.UriSchemeHttps)
                throw new SupervisorProtocolException(grpcConnectionOptions.RemoteAddress.ToString());

            try
            {
                base.Connect(grpcConnectionOptions, token);
            }
            catch (RpcException exception) when (exception.StatusCode == StatusCode.Unavailable)
            {
                // Only RpcExceptions with status Unavailable are caught here, and the original
                // exception is kept as the inner exception. Other statuses and non-RPC exceptions
                // propagate unchanged.
                throw new SupervisorUnavailableException(exception);
            }
        }

        /// <summary>
        /// All the clients share one channel. The stream-capable clients are built with their
        /// default flags, so each one lists its event stream in EventStreams.
        /// </summary>
        protected override void InitializeClients(GrpcChannel channel)
        {
            Alerts              = new AlertControllerClient(channel);
            Assignments         = new AssignmentControllerClient(channel);
            Lowpads             = new FentaniaControllerClient(channel);
            FentaniaTypes         = new FentaniaTypeControllerClient(channel);
            Payloads            = new PayloadControllerClient(channel);
            PayloadTypes        = new PayloadTypeControllerClient(channel);
            EntityInstances     = new EntityInstanceControllerClient(channel);
            ExternalObjects     = new ExternalObjectControllerClient(channel);
            ExternalObjectTypes = new ExternalObjectTypeControllerClient(channel);
            WaypointConnections = new WaypointConnectionControllerClient(channel);
            Worlds              = new WorldControllerClient(channel);
        }
    }

    public static class SupervisorCustomerApiFactory
    {
        /// <summary>
        /// Callers outside this assembly obtain an instance here, because SupervisorCustomerApi and
        /// its constructor are internal.
        /// </summary>
        public static ISupervisorCustomerApi Create(ILogger logger = null)
            => new SupervisorCustomerApi(logger);
    }
}
