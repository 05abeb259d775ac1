using System;
using System.Collections.Generic;
using System.Linq;
using Wire = NoahServerPublic.Model;

namespace Privevex.Noah.Public.Model
{
    /// <summary>
    /// IdentityContext carries the app type as a string, not as this enum; the single member has
    /// the value 1.
    /// </summary>
    public enum MobileAppType
    {
        MobileCART = 1
    }

    public class IdentityContext
    {
        public string UserName { get; set; }
        public string DeviceId { get; set; }
        /// <summary>
        /// Free text, copied unchanged into noc_context; the example passes "MobileCART".
        /// </summary>
        public string MobileAppType { get; set; }
    }

    /// <summary>
    /// The identity context as it is sent to the cloud service.
    /// </summary>
    public class noc_context
    {
        public string UserName { get; set; }
        public string DeviceId { get; set; }
        public string MobileAppType { get; set; }

        /// <summary>
        /// Copies the three strings one to one and adds nothing, so a context that lacks DeviceId
        /// is sent without one.
        /// </summary>
        public static noc_context FromCtx(IdentityContext ctx)
        {
            return new noc_context { UserName = ctx.UserName, DeviceId = ctx.DeviceId, MobileAppType = ctx.MobileAppType };
        }
    }

    public class AppRegInfo
    {
        public int ModuleId { get; set; }
        public string MobileAppType { get; set; }
        public List<string> Permissions { get; set; }
        public List<string> RequiredFields { get; set; }
    }

    public class Notification
    {
        public string Category { get; set; }
        public string Message { get; set; }
    }

    public class Patient
    {
        public int Id { get; set; }
        public Guid Guid { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime LastModifiedDate { get; set; }

        /// <summary>
        /// Copies each of the five fields unchanged, including LastModifiedDate, so a round trip
        /// through ToPatient keeps the same values.
        /// </summary>
        public static Patient FromPatient(Wire.Patient p)
        {
            return new Patient { Id = p.Id, Guid = p.Guid, FirstName = p.FirstName, LastName = p.LastName, LastModifiedDate = p.LastModifiedDate };
        }

        public static Wire.Patient ToPatient(Patient p)
        {
            return new Wire.Patient { Id = p.Id, Guid = p.Guid, FirstName = p.FirstName, LastName = p.LastName, LastModifiedDate = p.LastModifiedDate };
        }
    }

    public class PatientSearch
    {
        public List<Patient> Patients { get; set; }
        public int Total { get; set; }

        public static PatientSearch FromPatientSearch(Wire.PatientSearch s)
        {
            // Builds a new list by converting each wire patient. A null Patients list makes Select
            // throw ArgumentNullException. Total is copied as given and is not recounted from the
            // list, so it can exceed the page size.
            return new PatientSearch { Patients = s.Patients.Select(Patient.FromPatient).ToList(), Total = s.Total };
        }
    }

    public class Session
    {
        public int Id { get; set; }
        public int PatientId { get; set; }
        public DateTime CreateDate { get; set; }

        public static Session FromSession(Wire.Session s)
        {
            return new Session { Id = s.Id, PatientId = s.PatientId, CreateDate = s.CreateDate };
        }
    }

    public class Action
    {
        public int Id { get; set; }
        public int SessionId { get; set; }
        public int DataType { get; set; }
        public string Description { get; set; }
        public string Data { get; set; }
        public DateTime LastModifiedDate { get; set; }

        public static Action FromAction(Wire.Action a)
        {
            // Conversion keeps SessionId, but the Action has no patient field, so callers must
            // track the patient themselves.
            return new Action { Id = a.Id, SessionId = a.SessionId, DataType = a.DataType, Description = a.Description, Data = a.Data, LastModifiedDate = a.LastModifiedDate };
        }

        public static Wire.Action ToAction(Action a)
        {
            return new Wire.Action { Id = a.Id, SessionId = a.SessionId, DataType = a.DataType, Description = a.Description, Data = a.Data, LastModifiedDate = a.LastModifiedDate };
        }
    }

    public class ActionSearch
    {
        public List<Action> Actions { get; set; }
        public int Total { get; set; }

        public static ActionSearch FromActionSearch(Wire.ActionSearch s)
        {
            // Like PatientSearch, this rebuilds the list per element and copies Total unchanged; a
            // null Actions list throws.
            return new ActionSearch { Actions = s.Actions.Select(Action.FromAction).ToList(), Total = s.Total };
        }
    }

    public class ActionFilter
    {
        public int[] DataTypes { get; set; }
        public DateTime? From { get; set; }
        public DateTime? To { get; set; }

        public static Wire.ActionFilter ToActionFilter(ActionFilter f)
        {
            // The DataTypes array is shared and not copied, so changing it after conversion
            // changes the wire filter too. Null From or To stay null.
            return new Wire.ActionFilter { DataTypes = f.DataTypes, From = f.From, To = f.To };
        }
    }

    public class FastView
    {
        public string Data { get; set; }

        public static FastView FromFastView(Wire.FastView f)
        {
            return new FastView { Data = f.Data };
        }

        public static Wire.FastView ToFastView(FastView f)
        {
            return new Wire.FastView { Data = f.Data };
        }
    }

    public class AppPermission
    {
        public string Name { get; set; }

        public static AppPermission FromAppPermission(Wire.AppPermission p)
        {
            return new AppPermission { Name = p.Name };
        }
    }

    public class Manufacturer
    {
        public int Id { get; set; }
        public string Name { get; set; }

        public static Manufacturer FromManufacturer(Wire.Manufacturer m)
        {
            return new Manufacturer { Id = m.Id, Name = m.Name };
        }
    }

    public class ActionConverter
    {
        public int FromDataType { get; set; }
        public int ToDataType { get; set; }

        public static ActionConverter FromActionConverter(Wire.ActionConverter c)
        {
            // Holds only the pair of data type numbers for one conversion; the numbers are not
            // checked here.
            return new ActionConverter { FromDataType = c.FromDataType, ToDataType = c.ToDataType };
        }
    }

    public class NotificationResponse
    {
        public Guid Guid { get; set; }

        public static NotificationResponse FromNotificationResponse(Wire.NotificationResponse r)
        {
            return new NotificationResponse { Guid = r.Guid };
        }
    }

    public class User
    {
        public string UserName { get; set; }

        public static User FromUser(Wire.User u)
        {
            return new User { UserName = u.UserName };
        }
    }

    public class NoahServerSettings
    {
        public Dictionary<string, string> Settings { get; set; }

        public static NoahServerSettings FromNoahServerSettings(Wire.NoahServerSettings s)
        {
            // Assigns the same dictionary instance, so edits through either object are visible in
            // both.
            return new NoahServerSettings { Settings = s.Settings };
        }
    }
}
