/*
 * Runs NetworkDiag.TestUrl against a local HTTP server and checks its root-cause table against the
 * translation texts and help pages under Resources.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml;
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
            // Port 0 lets the system pick a free port, which is read and then released so
            // HttpListener can bind it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string address = "127.0.0.1:" + port + "/";
            using (var server = new HttpListener())
            {
                server.Prefixes.Add("http://" + address);
                server.Start();
                // The server answers only the first request, with the given status and an empty
                // body, and awaiting this task afterwards rethrows any failure in the handler.
                Task answer = server.GetContextAsync().ContinueWith(t =>
                {
                    t.Result.Response.StatusCode = statusCode;
                    t.Result.Response.Close();
                });

                Assert.Equal(expected, new NetworkDiag().TestUrl(address).ToString());
                await answer;
            }
        }

        // The diagnosis rests on the root-cause table that NetworkDiag loads from its own assembly:
        // every listed action must be defined, and every key and help page must be there.
        [Fact]
        public void RootCauseTableLoadsAndResolves()
        {
            // The private field is read by reflection, so renaming it breaks the test, and the
            // test relies on a new NetworkDiag having filled it.
            var table = (XmlDocument)typeof(NetworkDiag).GetField("HPResolutionXMLDoc", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(new NetworkDiag());
            XmlElement root = table.DocumentElement;
            Assert.NotNull(root);
            string resources = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
            var texts = new XmlDocument();
            texts.Load(Path.Combine(resources, "DefectCodes", "Defectcode_Trans.xml"));
            XmlElement english = texts.DocumentElement["en-US"];

            // Each action named by a cause entry or by a fault group must have a known type.
            // Unless it is UserAction, its ActionCost must parse as an int, or int.Parse throws.
            foreach (XmlNode action in root.SelectNodes("CausesAndResolutions/CausesAndResolutionEntry/ActionsList/Action | FaultGroups/FaultGroup/GroupActionsList/Action"))
            {
                XmlNode definition = root.SelectSingleNode("NorlaFenActions/Action[ActionName='" + action.InnerText + "']");
                Assert.True(definition != null, action.InnerText);
                string type = definition.SelectSingleNode("ActionType").InnerText;
                Assert.Contains(type, new[] { "Auto", "AutoWithConsent", "UserAction" });
                if (type != "UserAction")
                    int.Parse(definition.SelectSingleNode("ActionCost").InnerText);
            }
            // Titles, descriptions and help-search URLs are translation keys that need en-US
            // entries.
            foreach (XmlNode key in root.SelectNodes("//Title | //Description | //URL[starts-with(., 'NC_DefectCodes_HelpSearch')]"))
                Assert.True(english[key.InnerText] != null, key.InnerText);
            // Any URL not starting with NC_ is a file name under Resources/HTML/en-US.
            foreach (XmlNode page in root.SelectNodes("//URL[not(starts-with(., 'NC_'))]"))
                Assert.True(File.Exists(Path.Combine(resources, "HTML", "en-US", page.InnerText)), page.InnerText);
        }
    }
}
