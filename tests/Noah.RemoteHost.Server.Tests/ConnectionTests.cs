/*
 * Checks how the gateway reaches the cloud: through the configured endpoint, through the CloudRef
 * setting, and again after a fault.
 */
using Privevex.Noah.RemoteHost.Server;
using Privevex.Noah.RemoteHost.Server.Properties;
using System;
using System.ServiceModel;
using Xunit;

namespace Noah.RemoteHost.Server.Tests
{
    public class ConnectionTests : GatewayTests
    {
        public ConnectionTests(CloudFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public void ConnectsThroughTheConfiguredEndpoint()
        {
            Assert.Equal("anna", Gateway.GetUser(Ctx, false).UserName);
        }

        [Fact]
        public void ConnectsThroughTheCloudRefSetting()
        {
            try
            {
                // Commas stand for slashes, so this names the fixture's own address, while the
                // Elsewhere path has no service behind it.
                Settings.Default["CloudRef"] = "http:,,localhost:8733,NoahCloud";
                Assert.Equal("anna", Gateway.GetUser(Ctx, false).UserName);

                Settings.Default["CloudRef"] = "http:,,localhost:8733,Elsewhere";
                Assert.ThrowsAny<Exception>(() => new LocalServiceGateway().GetUser(Ctx, false));
            }
            finally
            {
                // Settings.Default is shared, so the empty value is put back to keep other tests
                // on the configured endpoint.
                Settings.Default["CloudRef"] = "";
            }
        }

        [Fact]
        public void CloudFaultReachesTheCallerAndTheNextCallWorks()
        {
            Assert.Contains("Unknown patient -1", Assert.ThrowsAny<FaultException>(() => Gateway.GetPatient(Ctx, -1)).Message);
            // Asked for the current user, the stub returns its CurrentUser, admin.
            Assert.Equal("admin", Gateway.GetUser(Ctx, true).UserName);
        }
    }
}
