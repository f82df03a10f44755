extern alias StandIn;

using Fentania.Common.Connections.Connectors;
using Fentania.Common.Connections.Streams;
using Fentania.Supervisor.CustomerApi.Connector.Exceptions;
using Fentania.Supervisor.CustomerApi.Connector.Interfaces;
using Fentania.Supervisor.CustomerApi.Protos.V3;

using Grpc.Core;

using Microsoft.AspNetCore.Builder;

using System;
using System.Linq;
using System.Threading.Channels;
using System.Threading.Tasks;

using Xunit;



namespace Fentania.Supervisor.CustomerApi.Connector.Tests
{
    // The stand-in Supervisor, started in-process on a free loopback port with its seed.
    public sealed class StandInSupervisor
        : IAsyncLifetime
    {
        /// <summary>
        /// Port 0 lets the operating system pick a free port, so runs do not collide on a fixed
        /// one; the real port is only known once the app has started.
        /// </summary>
        public WebApplication App { get; } = StandIn::Fentania.Supervisor.StandIn.SupervisorStandIn.Build(["--urls", "https://127.0.0.1:0"]);

        /// <summary>
        /// Valid only after InitializeAsync has started the app, because only then does the address
        /// carry the bound port; Single throws unless exactly one address is bound.
        /// </summary>
        public string Url => App.Urls.Single();

        /// <summary>
        /// xUnit awaits this before the first test of a class that uses the fixture, and
        /// DisposeAsync after the last one.
        /// </summary>
        public Task InitializeAsync() => App.StartAsync();

        public Task DisposeAsync() => App.StopAsync();
    }

    public sealed class SupervisorCustomerApiTests(StandInSupervisor supervisor)
        : IClassFixture<StandInSupervisor>
    {
        private const string Username = "operator";
        private const string Password = "lowpad-fleet";

        /// <summary>
        /// Bounds every wait for a stream message or event, so a message that never arrives fails
        /// the test instead of hanging it.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Connect is synchronous and throws when the connection fails, as
        /// ConnectFailsOnWrongPasswordHttpAndNothingListening shows, so the helper either returns a
        /// connected client or fails the test at once.
        /// </summary>
        private static ISupervisorCustomerApi Connect(string url)
        {
            ISupervisorCustomerApi api = SupervisorCustomerApiFactory.Create();

            api.Connect(url, Username, Password);

            return api;
        }

        // Returns a call that waits, bounded, for the next message of the stream.
        private static Func<Task<T>> Receive<T>(GrpcReceiveStream<T> stream)
        {
            // The unbounded channel keeps messages that arrive before the test asks for them, so
            // each call to the returned function takes the next one in arrival order instead of
            // losing it.
            Channel<T> received = Channel.CreateUnbounded<T>();

            // Must be attached before the call that causes the event, or that event is never seen;
            // the handler stays attached for as long as the stream object lives.
            stream.OnMessageReceived += (_, message) => received.Writer.TryWrite(message);

            // WaitAsync throws TimeoutException after Timeout, which fails the test. It does not
            // cancel the read itself.
            return () => received.Reader.ReadAsync().AsTask().WaitAsync(Timeout);
        }

        [Fact]
        public async Task EveryConnectFormAuthenticatesAndRaisesOnConnected()
        {
            // Three clients, one per form of Connect, each counted by the same handler below.
            ISupervisorCustomerApi[] apis = [SupervisorCustomerApiFactory.Create(), SupervisorCustomerApiFactory.Create(), SupervisorCustomerApiFactory.Create()];
            int connected = 0;

            foreach (ISupervisorCustomerApi api in apis)
                api.OnConnected += (_, _) => connected++;

            apis[0].Connect(supervisor.Url, Username, Password);
            apis[1].Connect(new GrpcConnectionOptions { AuthenticationEndpoint = supervisor.Url, Username = Username, Password = Password, RemoteAddress = new(supervisor.Url) });
#pragma warning disable CS0618
            await apis[2].ConnectAsync(supervisor.Url, Username, Password);
#pragma warning restore CS0618

            // Expects OnConnected to have been raised for all three clients by the time their
            // connect calls have returned.
            Assert.Equal(3, connected);

            foreach (ISupervisorCustomerApi api in apis)
            {
                // The seed holds two lowpads; other tests change lowpads but never add or remove
                // one, so the count stays 2 whatever their order.
                Assert.Equal(2, (await api.Lowpads.GetLowpadsAsync()).Lowpads.Count);

                await api.DisposeAsync();
            }
        }

        [Fact]
        public void ConnectFailsOnWrongPasswordHttpAndNothingListening()
        {
            ISupervisorCustomerApi api = SupervisorCustomerApiFactory.Create();

            Assert.Equal(StatusCode.Unauthenticated, Assert.Throws<RpcException>(() => api.Connect(supervisor.Url, Username, "wrong")).StatusCode);
            // Same host and port, but plain http against a server that listens on https only.
            Assert.Throws<SupervisorProtocolException>(() => api.Connect(supervisor.Url.Replace("https:", "http:"), Username, Password));
            // Port 1 on loopback is expected to have no listener, so the connection cannot be made
            // at all.
            Assert.Throws<SupervisorUnavailableException>(() => api.Connect("https://127.0.0.1:1", Username, Password));
        }

        [Fact]
        public async Task OnConnectionLostIsRaisedWhenTheSupervisorStopsAndNotAfterDisconnect()
        {
            StandInSupervisor stopping = new();

            await stopping.InitializeAsync();

            // lost stays connected until the server stops; the other two are closed first, in the
            // two ways the API offers.
            ISupervisorCustomerApi lost = Connect(stopping.Url), disconnected = Connect(stopping.Url), disposed = Connect(stopping.Url);
            TaskCompletionSource connectionLost = new();
            bool raisedAfterDisconnect = false;

            lost.OnConnectionLost += (_, _) => connectionLost.TrySetResult();
            disconnected.OnConnectionLost += (_, _) => raisedAfterDisconnect = true;
            disposed.OnConnectionLost += (_, _) => raisedAfterDisconnect = true;

            // Closing both clients first shows whether a deliberate close raises OnConnectionLost
            // itself; the first assert checks that.
            await disconnected.DisconnectAsync();
            await disposed.DisposeAsync();

            Assert.False(raisedAfterDisconnect);

            await stopping.DisposeAsync();
            await connectionLost.Task.WaitAsync(Timeout);

            // The second check covers the two closed clients again, now that the server behind
            // them has gone.
            Assert.False(raisedAfterDisconnect);
        }

        [Fact]
        public async Task AlertsAreCreatedListedAndUpdatedWithEvents()
        {
            await using ISupervisorCustomerApi api = Connect(supervisor.Url);
            // Subscribed before CreateAlert so that the Created event cannot pass before the
            // handler is attached.
            Func<Task<AlertEvent>> next = Receive(api.Alerts.EventStream);

            AlertProto alert = await api.Alerts.CreateAlertAsync(new() { Alert = new() { Message = "Lowpad 1 blocked" } });

            Assert.NotEmpty(alert.Id);
            // Protobuf messages compare by field values, so the event must carry exactly the alert
            // that CreateAlert returned.
            Assert.Equal(new AlertEvent { Type = EventType.Created, Alert = alert }, await next());

            // Only the local copy changes here; UpdateAlert then replaces the stored alert with
            // the same id.
            alert.Resolved = true;

            Assert.Equal(alert, await api.Alerts.UpdateAlertAsync(new() { Alert = alert }));
            Assert.Equal(new AlertEvent { Type = EventType.Updated, Alert = alert }, await next());
            // Contains rather than an exact list, since only the alert's presence matters here.
            Assert.Contains(alert, (await api.Alerts.GetAlertsAsync(new())).Alerts);
        }

        [Fact]
        public async Task AssignmentsAreCreatedListedUpdatedAndUnlinkedWithEvents()
        {
            await using ISupervisorCustomerApi api = Connect(supervisor.Url);
            Func<Task<AssignmentEvent>> next = Receive(api.Assignments.EventStream);

            AssignmentProto assignment = await api.Assignments.CreateAssignmentAsync(new() { Assignment = new() { FentaniaId = "lowpad-1", Destination = "dock" } });

            Assert.Equal(new AssignmentEvent { Type = EventType.Created, Assignment = assignment }, await next());

            assignment.Destination = "door-1";

            Assert.Equal(assignment, await api.Assignments.UpdateAssignmentAsync(new() { Assignment = assignment }));
            Assert.Equal(new AssignmentEvent { Type = EventType.Updated, Assignment = assignment }, await next());

            // Sets the value the server is expected to produce, so the reply and the event can be
            // compared with this copy.
            assignment.FentaniaId = "";

            Assert.Equal(assignment, await api.Assignments.UnlinkFentaniaFromAssignmentAsync(new() { AssignmentId = assignment.Id }));
            Assert.Equal(new AssignmentEvent { Type = EventType.Updated, Assignment = assignment }, await next());
            // An exact list: this is the only test that creates assignments on the shared fixture,
            // which starts with none.
            Assert.Equal([assignment], (await api.Assignments.GetAssignmentsAsync()).Assignments);
        }

        [Fact]
        public async Task LowpadsAreListedUpdatedReleasedAndStoppedWithEvents()
        {
            await using ISupervisorCustomerApi api = Connect(supervisor.Url);
            Func<Task<FentaniaEvent>> next = Receive(api.Lowpads.EventStream);

            FentaniaProto[] lowpads = [.. (await api.Lowpads.GetLowpadsAsync()).Lowpads];

            // Seed order is kept, so index 0 is lowpad-1 and index 1 is lowpad-2 in the steps
            // below.
            Assert.Equal(["lowpad-1", "lowpad-2"], lowpads.Select(lowpad => lowpad.Id));

            lowpads[1].Name = "Lowpad Two";

            Assert.Equal(lowpads[1], await api.Lowpads.UpdateFentaniaAsync(new() { Fentania = lowpads[1] }));
            Assert.Equal(new FentaniaEvent { Type = EventType.Updated, Fentania = lowpads[1] }, await next());

            // CancelWaiting clears only Waiting on the server's copy, so the expected lowpad is
            // the local one with that field set to false.
            lowpads[0].Waiting = false;

            Assert.Equal(lowpads[0], await api.Lowpads.CancelWaitingAsync(new() { FentaniaId = "lowpad-1" }));
            Assert.Equal(new FentaniaEvent { Type = EventType.Updated, Fentania = lowpads[0] }, await next());

            lowpads[1].EmergencyStopped = true;

            Assert.Equal(lowpads[1], await api.Lowpads.EmergencyStopAsync(new() { FentaniaId = "lowpad-2" }));
            Assert.Equal(new FentaniaEvent { Type = EventType.Updated, Fentania = lowpads[1] }, await next());
            // The whole list must equal the local array, which shows that the three calls changed
            // nothing beyond those three fields.
            Assert.Equal(lowpads, (await api.Lowpads.GetLowpadsAsync()).Lowpads);

            RpcException unknown = await Assert.ThrowsAsync<RpcException>(async () => await api.Lowpads.EmergencyStopAsync(new() { FentaniaId = "lowpad-9" }));

            Assert.Equal(StatusCode.NotFound, unknown.StatusCode);
        }

        [Fact]
        public async Task PayloadsAreCreatedListedUpdatedAndDeletedWithEvents()
        {
            await using ISupervisorCustomerApi api = Connect(supervisor.Url);
            Func<Task<PayloadEvent>> next = Receive(api.Payloads.EventStream);

            PayloadProto payload = await api.Payloads.CreatePayloadAsync(new() { Payload = new() { PayloadTypeId = "payload-type-1", Location = "dock" } });

            Assert.Equal(new PayloadEvent { Type = EventType.Created, Payload = payload }, await next());

            payload.Location = "aisle-1";

            Assert.Equal(payload, await api.Payloads.UpdatePayloadAsync(new() { Payload = payload }));
            Assert.Equal(new PayloadEvent { Type = EventType.Updated, Payload = payload }, await next());
            // Payloads start empty and no other test creates any, so this payload is the only one.
            Assert.Equal([payload], (await api.Payloads.GetPayloadsAsync()).Payloads);
            Assert.Equal(payload, await api.Payloads.DeletePayloadAsync(new() { Id = payload.Id }));
            // The Deleted event carries the item as it was stored just before removal.
            Assert.Equal(new PayloadEvent { Type = EventType.Deleted, Payload = payload }, await next());
            Assert.Empty((await api.Payloads.GetPayloadsAsync()).Payloads);
        }

        [Fact]
        public async Task EntityInstancesAreListedAndUpdatedWithEvents()
        {
            await using ISupervisorCustomerApi api = Connect(supervisor.Url);
            Func<Task<EntityInstanceEvent>> next = Receive(api.EntityInstances.EventStream);

            EntityInstanceProto[] instances = [.. (await api.EntityInstances.GetEntityInstancesAsync()).EntityInstances];

            // Seed order again: Charger 1 first, Conveyor 1 second.
            Assert.Equal(["Charger 1", "Conveyor 1"], instances.Select(instance => instance.Name));

            instances[0].State = "charging";

            Assert.Equal(instances[0], await api.EntityInstances.UpdateEntityInstanceAsync(new() { EntityInstance = instances[0] }));
            Assert.Equal(new EntityInstanceEvent { Type = EventType.Updated, EntityInstance = instances[0] }, await next());
            // Only instances[0] changed, so the full list must match the local array.
            Assert.Equal(instances, (await api.EntityInstances.GetEntityInstancesAsync()).EntityInstances);
        }

        [Fact]
        public async Task ExternalObjectsAreListedUpdatedAndDeletedWithEvents()
        {
            await using ISupervisorCustomerApi api = Connect(supervisor.Url);
            Func<Task<ExternalObjectEvent>> next = Receive(api.ExternalObjects.EventStream);

            // The seed holds exactly one external object; this test deletes it, so it can pass
            // only once per fixture lifetime.
            ExternalObjectProto externalObject = Assert.Single((await api.ExternalObjects.GetExternalObjectsAsync()).ExternalObjects);

            externalObject.Location = "door-2";

            Assert.Equal(externalObject, await api.ExternalObjects.UpdateExternalObjectAsync(new() { ExternalObject = externalObject }));
            Assert.Equal(new ExternalObjectEvent { Type = EventType.Updated, ExternalObject = externalObject }, await next());
            Assert.Equal(externalObject, await api.ExternalObjects.DeleteExternalObjectAsync(new() { Id = externalObject.Id }));
            Assert.Equal(new ExternalObjectEvent { Type = EventType.Deleted, ExternalObject = externalObject }, await next());
            Assert.Empty((await api.ExternalObjects.GetExternalObjectsAsync()).ExternalObjects);
        }

        [Fact]
        public async Task TypesAreListed()
        {
            await using ISupervisorCustomerApi api = Connect(supervisor.Url);

            // Each type list comes straight from the seed, with one entry of each kind.
            Assert.Equal("Lowpad L1", Assert.Single((await api.FentaniaTypes.GetFentaniaTypesAsync(new())).FentaniaTypes).Name);
            Assert.Equal("Euro pallet", Assert.Single((await api.PayloadTypes.GetPayloadTypesAsync(new())).PayloadTypes).Name);
            Assert.Equal("Rolling door", Assert.Single((await api.ExternalObjectTypes.GetExternalObjectTypesAsync(new())).ExternalObjectTypes).Name);
        }

        [Fact]
        public async Task WaypointConnectionsAreListed()
        {
            await using ISupervisorCustomerApi api = Connect(supervisor.Url);

            GetWaypointConnectionsResponse response = await api.WaypointConnections.GetWaypointConnectionsAsync(new());

            // Each connection is joined into a "from>to" string so one assert checks both the
            // pairs and their order.
            Assert.Equal(["dock>aisle-1", "aisle-1>door-1"], response.WaypointConnections.Select(connection => $"{connection.FromWaypoint}>{connection.ToWaypoint}"));
        }

        [Fact]
        public async Task WorldArrivesAfterConnecting()
        {
            await using ISupervisorCustomerApi api = SupervisorCustomerApiFactory.Create();
            TaskCompletionSource<WorldEvent> world = new();

            api.OnConnected += (_, _) => api.Worlds.EventStream.OnMessageReceived += (_, message) => world.TrySetResult(message);
            api.Connect(supervisor.Url, Username, Password);

            // Warehouse Hall A is the world name in seed.json.
            Assert.Equal("Warehouse Hall A", (await world.Task.WaitAsync(Timeout)).World.Name);
        }
    }
}
