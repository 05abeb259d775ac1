/*
 * Calls the gateway's server-level operations through the base class's Gateway and Ctx, and checks
 * the results against fixed categories, manufacturers, users and settings that the shared fixture
 * is expected to hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Xunit;
using Model = Privevex.Noah.Public.Model;

namespace Noah.RemoteHost.Server.Tests
{
    public class ServerTests : GatewayTests
    {
        public ServerTests(CloudFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public void PostsNotificationsOfKnownCategories()
        {
            var patient = NewPatient("Notified");
            // Assert.Equal compares sequences in order, so the categories must come back with
            // Reminder before Alert.
            Assert.Equal(new[] { "Reminder", "Alert" }, Gateway.GetNotificationCategories(Ctx));

            var first = Gateway.NewNotification(Ctx, patient.Guid, new Model.Notification { Category = "Alert", Message = "check" });
            var second = Gateway.NewNotification(Ctx, patient.Guid, new Model.Notification { Category = "Reminder", Message = "visit" });
            Assert.NotEqual(first.Guid, second.Guid);
            // ThrowsAny also accepts subclasses such as FaultException<T>, so any fault for an
            // unlisted category passes.
            Assert.ThrowsAny<FaultException>(() => Gateway.NewNotification(Ctx, patient.Guid, new Model.Notification { Category = "Spam" }));
        }

        [Fact]
        public void ListsManufacturers()
        {
            Assert.Equal(new[] { "1 Oticon", "2 Phonak" }, Gateway.GetManufacturers(Ctx).Select(m => m.Id + " " + m.Name));
        }

        [Fact]
        public void GivesTheCurrentUserOrTheCallingUser()
        {
            Assert.Equal("admin", Gateway.GetUser(Ctx, true).UserName);
            Assert.Equal("anna", Gateway.GetUser(Ctx, false).UserName);
        }

        [Fact]
        public void GivesTheServerSettings()
        {
            // xUnit compares dictionaries by their key/value pairs, so the order of the settings
            // does not matter.
            Assert.Equal(new Dictionary<string, string> { ["Region"] = "EU", ["Units"] = "dB HL" }, Gateway.GetNoahServerSettings(Ctx).Settings);
        }

        [Fact]
        public void SendsAHipaaLogEntry()
        {
            // The fresh Guid makes the entry unique, so the last log line can only match if this
            // call wrote it.
            var entry = "anna,read,patient " + Guid.NewGuid() + ",device,care,gateway";
            Gateway.PutHipaaLogEntry(Ctx, entry);
            Assert.Equal(entry, Cloud.HipaaLog.Last());
        }
    }
}
