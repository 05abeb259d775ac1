/*
 * Checks patient calls through the gateway against the shared cloud, where patients from all tests
 * accumulate. A unique last name for each test keeps searches to that test's own patients.
 */
using System;
using System.Linq;
using Xunit;

namespace Noah.RemoteHost.Server.Tests
{
    public class PatientTests : GatewayTests
    {
        readonly string name = "Name" + Guid.NewGuid().ToString("N");

        public PatientTests(CloudFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public void ValidatesAUser()
        {
            Assert.True(Gateway.ValidateUser(Guid.NewGuid(), "anna", "secret", Ctx.DeviceId, "").IsValid);
            Assert.False(Gateway.ValidateUser(Guid.NewGuid(), "anna", "wrong", Ctx.DeviceId, "").IsValid);
        }

        [Fact]
        public void CreatesReadsAndUpdatesAPatient()
        {
            var patient = NewPatient(name);
            Assert.NotEqual(Guid.Empty, patient.Guid);
            Assert.Equal(name, Gateway.GetPatient(Ctx, patient.Id).LastName);

            patient.LastName = "Renamed";
            // The stub keeps the stored Guid and replaces the rest of the record.
            Gateway.PutPatient(Ctx, patient);
            var read = Gateway.GetPatient(Ctx, patient.Id);
            Assert.Equal(new[] { "Test", "Renamed" }, new[] { read.FirstName, read.LastName });
            Assert.Equal(patient.Guid, read.Guid);
        }

        [Fact]
        public void SearchesPatientsPageByPage()
        {
            var ids = Enumerable.Range(0, 3).Select(i => NewPatient(name).Id).ToList();
            NewPatient("Other");

            // The stub matches regardless of case, so the lower-case name still finds all three
            // patients and not Other. Page 2 of size 2 skips two and leaves ids[2].
            var page = Gateway.GetPatients(Ctx, name.ToLower(), 2, 2);
            Assert.Equal(3, page.Total);
            Assert.Equal(new[] { ids[2] }, page.Patients.Select(p => p.Id));
        }

        [Fact]
        public void GivesUpdatedPatientsBetweenTwoDates()
        {
            var start = DateTime.Now.ToString("o");
            var ids = Enumerable.Range(0, 3).Select(i => NewPatient(name).Id).ToList();

            // Page 1 of size 2 gives the first two of the three patients made after start.
            var page = Gateway.GetUpdatedPatients(Ctx, start, null, 1, 2);
            Assert.Equal(3, page.Total);
            Assert.Equal(ids.Take(2), page.Patients.Select(p => p.Id));
            // A null start means 1970, and a page size of 0 returns every match without paging.
            // None of the new patients was changed before start.
            Assert.Equal(0, Gateway.GetUpdatedPatients(Ctx, null, start, 0, 0).Patients.Count(p => ids.Contains(p.Id)));
        }

        [Fact]
        public void FindsPatientsByTheirIdentifications()
        {
            var first = NewPatient(name);
            var second = NewPatient(name);
            Assert.NotEmpty(Gateway.PutPatientIdentification(Ctx, first.Id, name));
            Assert.NotEmpty(Gateway.PutPatientIdentification(Ctx, second.Id, name));
            // The pair is already stored, so the set refuses it and the answer is empty.
            Assert.Empty(Gateway.PutPatientIdentification(Ctx, second.Id, name));
            Assert.Equal(2, Gateway.GetPatientsFromIdentification(Ctx, name, 1, 10).Total);

            Assert.NotEmpty(Gateway.DeletePatientIdentification(Ctx, first.Id, name));
            Assert.Equal(new[] { second.Id }, Gateway.GetPatientsFromIdentification(Ctx, name, 1, 10).Patients.Select(p => p.Id));
        }
    }
}
