using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using NorlaFen.Models;
using Xunit;

namespace NorlaFen.Tests
{
    public class NetworkDiagTests
    {
        // The "Test URL" job: an address typed without a scheme, answered by a server on this machine.
        [Theory]
        [InlineData(200, "Success")]
        [InlineData(204, "Failure")]
        [InlineData(404, "InvalidURL")]
        public async Task TestUrlJudgesTheServerAnswer(int statusCode, string expected)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string address = "127.0.0.1:" + port + "/";
            using (var server = new HttpListener())
            {
                server.Prefixes.Add("http://" + address);
                server.Start();
                Task answer = server.GetContextAsync().ContinueWith(t =>
                {
                    t.Result.Response.StatusCode = statusCode;
                    t.Result.Response.Close();
                });

                Assert.Equal(expected, new NetworkDiag().TestUrl(address).ToString());
                await answer;
            }
        }
    }
}
