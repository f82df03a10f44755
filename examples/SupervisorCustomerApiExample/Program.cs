/*
 * Connects to a supervisor with the URL, username and password given on the command line. It
 * prints each lowpad returned, creates an alert, and then waits up to ten seconds for an alert
 * event before disconnecting.
 */
using Fentania.Supervisor.CustomerApi.Connector;
using Fentania.Supervisor.CustomerApi.Connector.Interfaces;
using Fentania.Supervisor.CustomerApi.Protos.V3;

using System;
using System.Threading.Tasks;



namespace SupervisorCustomerApiExample
{
    // Usage: SupervisorCustomerApiExample <supervisor url> <username> <password>
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            await using ISupervisorCustomerApi api = SupervisorCustomerApiFactory.Create();

            api.Connect(args[0], args[1], args[2]);

            // Only the first alert event is kept, because TrySetResult ignores every later
            // message.
            TaskCompletionSource<AlertEvent> alertEvent = new();

            api.Alerts.EventStream.OnMessageReceived += (_, message) => alertEvent.TrySetResult(message);

            foreach (FentaniaProto lowpad in (await api.Lowpads.GetLowpadsAsync()).Lowpads)
                Console.WriteLine($"Lowpad: {lowpad}");

            // The handler is attached before this call, so an event that follows the new alert is
            // not missed.
            await api.Alerts.CreateAlertAsync(new CreateAlertRequest { Alert = new() { Message = "Hello from the example" } });

            // WaitAsync throws a TimeoutException if no event arrives within ten seconds.
            Console.WriteLine($"Alert event: {await alertEvent.Task.WaitAsync(TimeSpan.FromSeconds(10))}");

            await api.DisconnectAsync();
        }
    }
}
