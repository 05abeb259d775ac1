/*
 * Every call goes through one gateway and one identity context, and the order matters: the
 * patients must be created first, because the returned Id and Guid are the only handles later
 * calls use to add actions and read sessions. The sessions loop then issues one action query per
 * session.
 */
using Privevex.Noah.RemoteHost.Server;
using System;
using Model = Privevex.Noah.Public.Model;

namespace NoahExample
{
    /// <summary>
    /// Validates a user, creates two patients, adds actions and prints a patient's sessions and
    /// actions, all through LocalServiceGateway against the cloud service of App.config.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            var gateway = new LocalServiceGateway();
            // MobileAppType is a plain string here, spelled the same as the MobileCART enum
            // member; the same DeviceId is reused in the validation call below.
            var ctx = new Model.IdentityContext { UserName = "anna", DeviceId = "example-device", MobileAppType = "MobileCART" };

            // A fresh random remote host id is sent on each run, and an empty string fills the
            // last parameter.
            var validation = gateway.ValidateUser(Guid.NewGuid(), "anna", "secret", ctx.DeviceId, "");
            Console.WriteLine($"User {validation.UserName} valid: {validation.IsValid}");

            var ada = gateway.NewPatient(ctx, new Model.Patient { FirstName = "Ada", LastName = "Lovelace" });
            var alan = gateway.NewPatient(ctx, new Model.Patient { FirstName = "Alan", LastName = "Turing" });
            Console.WriteLine($"Patients: {ada.Id} {ada.Guid}, {alan.Id} {alan.Guid}");

            gateway.NewAction(ctx, ada.Id, new Model.Action { DataType = 10, Description = "Audiogram", Data = "1kHz 20dB" });
            // The same patient is addressed by Guid here and by Id in the previous call, which
            // exercises both NewAction overloads.
            gateway.NewAction(ctx, ada.Guid, new Model.Action { DataType = 20, Description = "Fitting", Data = "gain +3" });
            // The creation date travels as text in round-trip "o" format, set seven days before
            // today's midnight.
            gateway.AddNonCurrentAction(ctx, ada.Id, DateTime.Today.AddDays(-7).ToString("o"), new Model.Action { DataType = 10, Description = "Earlier audiogram", Data = "1kHz 25dB" });

            foreach (var session in gateway.GetSessions(ctx, ada.Id))
            {
                Console.WriteLine($"Session {session.Id} of patient {session.PatientId}, {session.CreateDate:d}");
                foreach (var action in gateway.GetActions(ctx, ada.Id, session.Id))
                    Console.WriteLine($"  Action {action.Id}: type {action.DataType}, {action.Description}: {action.Data}");
            }
        }
    }
}
