using System;
using System.Linq;
using System.ServiceModel;
using Xunit;
using Model = Privevex.Noah.Public.Model;

namespace Noah.RemoteHost.Server.Tests
{
    public class ActionTests : GatewayTests
    {
        readonly Model.Patient patient;

        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own patient, and the
        /// patient-scoped reads below never see actions that other tests stored in the shared
        /// cloud.
        /// </summary>
        public ActionTests(CloudFixture fixture) : base(fixture)
        {
            patient = NewPatient("Actions");
        }

        [Fact]
        public void AddsActionsByIdAndByGuidToTodaysSession()
        {
            // Both calls are stamped with today's date, and the stub files an action in the
            // patient's session of that date, so the second call reuses the session the first one
            // made.
            var byId = Gateway.NewAction(Ctx, patient.Id, Act(10));
            var byGuid = Gateway.NewAction(Ctx, patient.Guid, Act(20));
            Assert.Equal(byId.SessionId, byGuid.SessionId);

            var session = Assert.Single(Gateway.GetSessions(Ctx, patient.Id));
            Assert.Equal(DateTime.Today, session.CreateDate.Date);
            Assert.Equal(patient.Id, Gateway.GetSession(Ctx, patient.Id, byId.SessionId).PatientId);
        }

        [Fact]
        public void ReadsAnActionASessionsActionsAndAPatientsActions()
        {
            var first = Gateway.NewAction(Ctx, patient.Id, Act(10, "first"));
            var second = Gateway.NewAction(Ctx, patient.Id, Act(20, "second"));
            // Yesterday's date gives this action a session of its own. The other patient's action
            // checks that patient-scoped reads leave it out.
            var earlier = Gateway.AddNonCurrentAction(Ctx, patient.Id, DateTime.Today.AddDays(-1).ToString("o"), Act(10));
            Gateway.NewAction(Ctx, NewPatient("Other").Id, Act(10));

            Assert.Equal("second", Gateway.GetAction(Ctx, patient.Id, second.SessionId, second.Id, null).Data);
            Assert.Equal(new[] { first.Id, second.Id }, Gateway.GetActions(Ctx, patient.Id, first.SessionId).Select(a => a.Id));
            // The stub lists a patient's actions in the order they were stored, not by session
            // date, so the backdated action comes last.
            Assert.Equal(new[] { first.Id, second.Id, earlier.Id }, Gateway.GetActionsForPatient(Ctx, patient.Id).Select(a => a.Id));
        }

        [Fact]
        public void UpdatesAnAction()
        {
            var action = Gateway.NewAction(Ctx, patient.Id, Act(10, "before"));
            // The new action carries no id or session. The stub takes both from the call's
            // arguments and replaces the stored record in place.
            Gateway.PutAction(Ctx, patient.Id, action.SessionId, action.Id, Act(10, "after"));

            var read = Gateway.GetAction(Ctx, patient.Id, action.SessionId, action.Id, null);
            Assert.Equal(new object[] { action.Id, action.SessionId, "after" }, new object[] { read.Id, read.SessionId, read.Data });
        }

        [Fact]
        public void ConvertsAnActionOnReadingWithAKnownConverter()
        {
            var action = Gateway.NewAction(Ctx, patient.Id, Act(10));

            // Type 10 converts to 11 through the fixture's 10>11 converter. Asking for 21 fails
            // because its only converter starts from 20, not from this action's type 10.
            Assert.Equal(11, Gateway.GetAction(Ctx, patient.Id, action.SessionId, action.Id, 11).DataType);
            Assert.ThrowsAny<FaultException>(() => Gateway.GetAction(Ctx, patient.Id, action.SessionId, action.Id, 21));
            Assert.Equal(new[] { "10>11", "20>21" }, Gateway.GetActionconverters(Ctx).Select(c => c.FromDataType + ">" + c.ToDataType));
        }

        [Fact]
        public void FiltersActionsByDataTypeAndDate()
        {
            var first = Gateway.NewAction(Ctx, patient.Id, Act(10));
            var from = DateTime.Now;
            var second = Gateway.NewAction(Ctx, patient.Id, Act(20));
            var third = Gateway.NewAction(Ctx, patient.Id, Act(30));

            var filter = new Model.ActionFilter { DataTypes = new[] { 10, 30 } };
            // The from time was taken between the first and second actions. Types 10 and 30 keep
            // the first and third; adding From drops the first; To alone, with no type list, keeps
            // only the first.
            Assert.Equal(new[] { first.Id, third.Id }, Gateway.GetFilteredActions(Ctx, patient.Id, filter).Select(a => a.Id));
            filter.From = from;
            Assert.Equal(new[] { third.Id }, Gateway.GetFilteredActions(Ctx, patient.Id, filter).Select(a => a.Id));
            filter = new Model.ActionFilter { To = from };
            Assert.Equal(new[] { first.Id }, Gateway.GetFilteredActions(Ctx, patient.Id, filter).Select(a => a.Id));
        }

        [Fact]
        public void GivesUpdatedActionsOfTheDataTypesPageByPage()
        {
            // The stub searches every patient's actions here, so this start time keeps out actions
            // made by earlier tests.
            var start = DateTime.Now.ToString("o");
            var ids = new[] { 10, 20, 10, 10 }.Select(type => Gateway.NewAction(Ctx, patient.Id, Act(type)).Id).ToList();

            // Three of the four actions have type 10. Page 2 of size 2 skips (2 - 1) * 2 = 2 of
            // them and leaves only the fourth, while Total still counts all 3.
            var page = Gateway.GetUpdatedActions(Ctx, start, null, new[] { 10 }, 2, 2);
            Assert.Equal(3, page.Total);
            Assert.Equal(new[] { ids[3] }, page.Actions.Select(a => a.Id));
        }

        [Fact]
        public void AddsABackdatedActionToTheSessionOfItsDate()
        {
            // This is midnight three days ago. The round-trip "o" format keeps it exact, so the
            // session's create date must equal it, and the later NewAction makes a second session
            // for today.
            var date = DateTime.Today.AddDays(-3);
            var action = Gateway.AddNonCurrentAction(Ctx, patient.Id, date.ToString("o"), Act(10));
            Gateway.NewAction(Ctx, patient.Id, Act(10));

            Assert.Equal(date, Gateway.GetSession(Ctx, patient.Id, action.SessionId).CreateDate);
            Assert.Equal(2, Gateway.GetSessions(Ctx, patient.Id).Count);
            Assert.ThrowsAny<FaultException>(() => Gateway.AddNonCurrentAction(Ctx, patient.Id, DateTime.Now.ToString("o"), Act(10)));
        }

        [Fact]
        public void PutsAndGetsTheFastViewOfEachAction()
        {
            var first = Gateway.NewAction(Ctx, patient.Id, Act(10));
            var second = Gateway.NewAction(Ctx, patient.Id, Act(10));
            // Both actions are in one session. The views are kept per action id, so neither
            // overwrites the other.
            Gateway.PutFastView(Ctx, patient.Id, first.SessionId, first.Id, new Model.FastView { Data = "view 1" });
            Gateway.PutFastView(Ctx, patient.Id, second.SessionId, second.Id, new Model.FastView { Data = "view 2" });

            Assert.Equal("view 1", Gateway.GetFastView(Ctx, patient.Id, first.SessionId, first.Id).Data);
            Assert.Equal("view 2", Gateway.GetFastView(Ctx, patient.Id, second.SessionId, second.Id).Data);
        }
    }
}
