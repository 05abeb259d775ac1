using NoahCloudService;
using NoahServerPublic.Model;
using Privevex.Noah.RemoteHost.Server;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Xunit;
using Model = Privevex.Noah.Public.Model;

namespace Noah.RemoteHost.Server.Tests
{
    /// <summary>
    /// The stand-in cloud service, hosted in-process at the App.config endpoint for the whole run.
    /// </summary>
    public class CloudFixture : IDisposable
    {
        /// <summary>
        /// Tests assert on these values: anna and secret for user checks, admin as the current
        /// user, and the two converters.
        /// </summary>
        public readonly NoahCloud Cloud = new NoahCloud
        {
            Users = { ["anna"] = "secret" },
            CurrentUser = "admin",
            Manufacturers = { new Manufacturer { Id = 1, Name = "Oticon" }, new Manufacturer { Id = 2, Name = "Phonak" } },
            Converters = { new ActionConverter { FromDataType = 10, ToDataType = 11 }, new ActionConverter { FromDataType = 20, ToDataType = 21 } },
            Categories = { "Reminder", "Alert" },
            Settings = { ["Region"] = "EU", ["Units"] = "dB HL" },
        };
        readonly ServiceHost host;

        public CloudFixture()
        {
            host = NoahCloud.Host(Cloud);
        }

        public void Dispose()
        {
            // Closing the host after the collection's last test stops the service at its endpoint.
            host.Close();
        }
    }

    [CollectionDefinition("cloud")]
    public class CloudCollection : ICollectionFixture<CloudFixture>
    {
    }

    [Collection("cloud")]
    public abstract class GatewayTests
    {
        protected readonly NoahCloud Cloud;
        protected readonly LocalServiceGateway Gateway = new LocalServiceGateway();
        /// <summary>
        /// A new Guid for each test instance keeps each test's app registrations apart. The stub's
        /// GetUser echoes anna back as the caller's name.
        /// </summary>
        protected readonly Model.IdentityContext Ctx = new Model.IdentityContext { UserName = "anna", DeviceId = "device-" + Guid.NewGuid(), MobileAppType = "MobileCART" };

        protected GatewayTests(CloudFixture fixture)
        {
            Cloud = fixture.Cloud;
        }

        protected Model.Patient NewPatient(string lastName)
        {
            return Gateway.NewPatient(Ctx, new Model.Patient { FirstName = "Test", LastName = lastName });
        }

        protected static Model.Action Act(int dataType, string data = "data")
        {
            return new Model.Action { DataType = dataType, Description = "test " + dataType, Data = data };
        }
    }
}
