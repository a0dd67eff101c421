// ServerCommunication's jobs, called as MainPage and EventListener call it, against the stand-in server
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace InsuranceApp.Tests
{
    // Starts the stand-in server on a loopback port and points INSURANCE_SERVER_URL at it
    public class SellerToolServer : IAsyncLifetime
    {
        /// <summary>
        /// Built with port 0 so the OS picks a free loopback port; the real address is known only
        /// after StartAsync, from app.Urls.
        /// </summary>
        public WebApplication app;
        public string url_base;

        public async Task InitializeAsync()
        {
            app = SellerTool.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await app.StartAsync();
            // The trailing slash lets callers append paths such as sellertool/applications/
            // directly.
            url_base = app.Urls.First() + "/";
            Environment.SetEnvironmentVariable("INSURANCE_SERVER_URL", url_base);
        }

        public async Task DisposeAsync()
        {
            await app.DisposeAsync();
        }
    }

    /// <summary>
    /// xUnit creates one SellerToolServer for all tests of this class. It starts the server before
    /// the first test and disposes it after the last, so applications ordered in one test stay in
    /// the server's memory while the others run.
    /// </summary>
    public class ServerCommunicationTests : IClassFixture<SellerToolServer>
    {
        private SellerToolServer server;

        public ServerCommunicationTests(SellerToolServer setServer)
        {
            server = setServer;
        }

        // Runs a call and gives the first event that com raises, with getError() read inside an ErrorEvent
        private static async Task<string> firstEvent(ServerCommunication com, Action call)
        {
            // RunContinuationsAsynchronously keeps the awaiting test from resuming inline on the
            // thread that raises the event. TrySetResult ignores every event after the first.
            // Handlers stay attached, so those from earlier firstEvent calls on the same com do
            // nothing once their task is done.
            var first = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            com.NotificationEvent += (sender, e) => first.TrySetResult("Notification");
            com.ConfirmationEvent += (sender, e) => first.TrySetResult("Confirmation");
            com.DeletionEvent += (sender, e) => first.TrySetResult("Deletion");
            com.ErrorEvent += (sender, e) => first.TrySetResult("Error: " + com.getError());
            call();
            // Throws TimeoutException when no event arrives within 10 seconds, failing the test
            // instead of hanging it.
            return await first.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }

        // Calculate as MainPage builds it: a house, yearly, in euros
        private static Task<string> calculate(ServerCommunication com, string area)
        {
            com.saveData("33100", "Hameenkatu 1", area, "1990", "01.03.2027", "HOUSE", "YEAR", "EUR");
            return firstEvent(com, com.calculateInsurance);
        }

        private async Task<HttpResponseMessage> getApplication(string id)
        {
            using (HttpClient client = new HttpClient())
            {
                // GetAsync buffers the body before returning by default, so the content can still
                // be read after the client is disposed.
                return await client.GetAsync(server.url_base + "sellertool/applications/" + id);
            }
        }

        [Fact]
        public async Task Price()
        {
            ServerCommunication com = new ServerCommunication();

            Assert.Equal("Notification", await calculate(com, "85.5"));
            Assert.Equal("213.75", com.getPrice());
            Assert.Equal("EUR", com.getCurrency());
        }

        [Fact]
        public async Task OrderKeepsApplicationWithNameAndPrice()
        {
            ServerCommunication com = new ServerCommunication();
            await calculate(com, "85.5");

            Assert.Equal("Confirmation", await firstEvent(com, () => com.orderInsurance("Matti", "Virtanen", "01.03.2028")));
            HttpResponseMessage kept = await getApplication(com.getId());
            Assert.Equal(HttpStatusCode.OK, kept.StatusCode);
            JsonElement application = JsonDocument.Parse(await kept.Content.ReadAsStringAsync()).RootElement;
            Assert.Equal("Matti", application.GetProperty("name").GetString());
            Assert.Equal("Virtanen", application.GetProperty("surName").GetString());
            Assert.Equal("213.75", application.GetProperty("pricingParameters").GetProperty("price").GetProperty("price").GetString());
        }

        [Fact]
        public async Task DeleteRemovesApplication()
        {
            ServerCommunication com = new ServerCommunication();
            await calculate(com, "85.5");
            await firstEvent(com, () => com.orderInsurance("Matti", "Virtanen", "01.03.2028"));
            string id = com.getId();

            Assert.Equal("Deletion", await firstEvent(com, com.deleteInsurance));
            Assert.Equal(HttpStatusCode.NotFound, (await getApplication(id)).StatusCode);
        }

        [Fact]
        public async Task DeleteThatServerRefusesKeepsId()
        {
            ServerCommunication com = new ServerCommunication();
            await calculate(com, "85.5");
            await firstEvent(com, () => com.orderInsurance("Matti", "Virtanen", "01.03.2028"));
            string id = com.getId();
            // Deleted elsewhere first, so the server answers the app's delete with 404
            using (HttpClient client = new HttpClient())
            {
                await client.DeleteAsync(server.url_base + "sellertool/applications/" + id);
            }

            Assert.Equal("Error: Delete", await firstEvent(com, com.deleteInsurance));
            Assert.Equal(id, com.getId());
        }

        [Fact]
        public async Task OrderWithoutPriceIsDataError()
        {
            ServerCommunication com = new ServerCommunication();
            // No calculate has run on this com, so there is no price to order with.
            Assert.Equal("Error: Data", await firstEvent(com, () => com.orderInsurance("Matti", "Virtanen", "01.03.2028")));

            // Back resets the price, so ordering needs a new one
            await calculate(com, "85.5");
            com.resetData();
            Assert.Equal("Error: Data", await firstEvent(com, () => com.orderInsurance("Matti", "Virtanen", "01.03.2028")));
        }

        [Fact]
        public async Task AnswerThatIsNotJsonIsServerCommunicationError()
        {
            // The server can't price this area and answers 400 with an empty body; the price before it is gone
            ServerCommunication com = new ServerCommunication();
            await calculate(com, "85.5");
            Assert.Equal("Error: Server communication", await calculate(com, "not an area"));
            Assert.Equal("Error", com.getPrice());
        }

        [Fact]
        public async Task ServerThatIsGoneIsServerCommunicationError()
        {
            // A price from a server of its own, which INSURANCE_SERVER_URL points at for this com alone, and which then stops
            SellerToolServer gone = new SellerToolServer();
            await gone.InitializeAsync();
            ServerCommunication com = new ServerCommunication();
            // Set back after com is constructed, so tests run later find the shared fixture's
            // address instead of gone's, whose server is stopped below.
            Environment.SetEnvironmentVariable("INSURANCE_SERVER_URL", server.url_base);
            await calculate(com, "85.5");
            await gone.DisposeAsync();

            Assert.Equal("Error: Server communication", await firstEvent(com, () => com.orderInsurance("Matti", "Virtanen", "01.03.2028")));
            // Pricing again also fails, because this com still uses the stopped server's address.
            Assert.Equal("Error: Server communication", await calculate(com, "85.5"));
        }
    }
}
