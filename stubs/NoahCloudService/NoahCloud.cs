// Stand-in for the Noah cloud server, which cannot be had here: a plain in-memory INoahCloudService.
// Every answer is computed from what the callers stored or from its own data (users, manufacturers,
// converters, categories, settings), which Main reads from App.config and tests set directly.
using NoahServerPublic.Model;
using Privevex.Noah.RemoteHost.Server;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using Model = Privevex.Noah.Public.Model;
using Action = NoahServerPublic.Model.Action;

namespace NoahCloudService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class NoahCloud : INoahCloudService
    {
        public Dictionary<string, string> Users = new Dictionary<string, string>();
        public string CurrentUser;
        public List<Manufacturer> Manufacturers = new List<Manufacturer>();
        public List<ActionConverter> Converters = new List<ActionConverter>();
        public List<string> Categories = new List<string>();
        public Dictionary<string, string> Settings = new Dictionary<string, string>();
        public List<string> HipaaLog = new List<string>();

        readonly List<Patient> patients = new List<Patient>();
        readonly List<Session> sessions = new List<Session>();
        readonly List<Action> actions = new List<Action>();
        readonly Dictionary<int, FastView> fastViews = new Dictionary<int, FastView>();
        readonly HashSet<Tuple<int, string>> identifications = new HashSet<Tuple<int, string>>();
        readonly List<Tuple<string, Model.AppRegInfo>> apps = new List<Tuple<string, Model.AppRegInfo>>();
        int lastId;

        static void Main()
        {
            var config = ConfigurationManager.AppSettings;
            var cloud = new NoahCloud { CurrentUser = config["CurrentUser"], Categories = config["Categories"].Split(';').ToList() };
            foreach (var p in Pairs(config["Users"]))
                cloud.Users[p[0]] = p[1];
            foreach (var p in Pairs(config["Settings"]))
                cloud.Settings[p[0]] = p[1];
            cloud.Manufacturers = Pairs(config["Manufacturers"]).Select(p => new Manufacturer { Id = int.Parse(p[0]), Name = p[1] }).ToList();
            cloud.Converters = Pairs(config["Converters"]).Select(p => new ActionConverter { FromDataType = int.Parse(p[0]), ToDataType = int.Parse(p[1]) }).ToList();

            using (Host(cloud))
            {
                Console.WriteLine("Noah cloud stand-in serving http://localhost:8733/NoahCloud; Enter stops it.");
                Console.ReadLine();
            }
        }

        /// <summary>Serves the cloud on basicHttpBinding at http://localhost:8733/NoahCloud.</summary>
        public static ServiceHost Host(NoahCloud cloud)
        {
            var host = new ServiceHost(cloud, new Uri("http://localhost:8733/NoahCloud"));
            host.AddServiceEndpoint(typeof(INoahCloudService), new BasicHttpBinding(), "");
            host.Open();
            return host;
        }

        /// <summary>"a=1;b=2" as pairs.</summary>
        static IEnumerable<string[]> Pairs(string list)
        {
            return list.Split(';').Select(pair => pair.Split('='));
        }

        static T Find<T>(IEnumerable<T> items, Func<T, bool> match, string what) where T : class
        {
            return items.FirstOrDefault(match) ?? throw new FaultException("Unknown " + what);
        }

        static List<T> Page<T>(List<T> all, int page, int pageSize)
        {
            return pageSize == 0 ? all : all.Skip((page - 1) * pageSize).Take(pageSize).ToList();
        }

        /// <summary>Whether date lies between two dates as given by a caller; null: 1970 and now.</summary>
        static Func<DateTime, bool> Between(string startDateTime, string endDateTime)
        {
            var start = startDateTime == null ? new DateTime(1970, 1, 1) : DateTime.Parse(startDateTime, CultureInfo.InvariantCulture);
            var end = endDateTime == null ? DateTime.Now : DateTime.Parse(endDateTime, CultureInfo.InvariantCulture);
            return date => date >= start && date <= end;
        }

        Patient Patient(int patientId) => Find(patients, p => p.Id == patientId, "patient " + patientId);

        Session Session(int patientId, int sessionId) => Find(sessions, s => s.Id == sessionId && s.PatientId == patientId, "session " + sessionId);

        Action Action(int patientId, int sessionId, int actionId)
        {
            var session = Session(patientId, sessionId);
            return Find(actions, a => a.Id == actionId && a.SessionId == session.Id, "action " + actionId);
        }

        List<Action> ActionsOf(int patientId)
        {
            var sessionIds = GetSessions(null, patientId).Select(s => s.Id).ToList();
            return actions.Where(a => sessionIds.Contains(a.SessionId)).ToList();
        }

        /// <summary>Stores an action in the patient's session of that date, made on first use.</summary>
        Action AddAction(int patientId, DateTime date, Action action)
        {
            var session = sessions.FirstOrDefault(s => s.PatientId == patientId && s.CreateDate.Date == date.Date);
            if (session == null)
                sessions.Add(session = new Session { Id = ++lastId, PatientId = patientId, CreateDate = date });
            action.Id = ++lastId;
            action.SessionId = session.Id;
            action.LastModifiedDate = DateTime.Now;
            actions.Add(action);
            return action;
        }

        Model.AppRegInfo Registered(Model.noc_context ctx, int moduleId) =>
            Find(apps, a => a.Item1 == ctx.DeviceId && a.Item2.ModuleId == moduleId, "module " + moduleId).Item2;

        public void RegisterApp(Model.noc_context ctx, Model.AppRegInfo reginfo) => apps.Add(Tuple.Create(ctx.DeviceId, reginfo));

        public void UnregisterApp(Model.noc_context ctx) => apps.RemoveAll(a => a.Item1 == ctx.DeviceId);

        public List<AppPermission> GetMobileModuleAppPermissions(Model.noc_context ctx, int moduleId) =>
            Registered(ctx, moduleId).Permissions.Select(name => new AppPermission { Name = name }).ToList();

        public List<AppPermission> GetMobileModuleRequiredFields(Model.noc_context ctx, int moduleId) =>
            Registered(ctx, moduleId).RequiredFields.Select(name => new AppPermission { Name = name }).ToList();

        public UserValidationRequestData ValidateUser(Guid remoteHostId, string userName, string password, string deviceid, string aliasName, string appId) =>
            new UserValidationRequestData { IsValid = Users.TryGetValue(userName, out var known) && known == password, UserName = userName };

        public Patient NewPatient(Model.noc_context ctx, Patient patient)
        {
            patient.Id = ++lastId;
            patient.Guid = Guid.NewGuid();
            patient.LastModifiedDate = DateTime.Now;
            patients.Add(patient);
            return patient;
        }

        public Patient PutPatient(Model.noc_context ctx, Patient patient)
        {
            var stored = Patient(patient.Id);
            patient.Guid = stored.Guid;
            patient.LastModifiedDate = DateTime.Now;
            patients[patients.IndexOf(stored)] = patient;
            return patient;
        }

        public Patient GetPatient(Model.noc_context ctx, int patientId) => Patient(patientId);

        public PatientSearch GetPatients(Model.noc_context ctx, string searchText, int page, int pageSize)
        {
            var found = patients.Where(p => searchText == "" || searchText == "*"
                || (p.FirstName + " " + p.LastName).IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            return new PatientSearch { Patients = Page(found, page, pageSize), Total = found.Count };
        }

        public PatientSearch GetUpdatedPatients(Model.noc_context ctx, string startDateTime, string endDateTime, int page, int pageSize)
        {
            var between = Between(startDateTime, endDateTime);
            var found = patients.Where(p => between(p.LastModifiedDate)).ToList();
            return new PatientSearch { Patients = Page(found, page, pageSize), Total = found.Count };
        }

        public string PutPatientIdentification(Model.noc_context ctx, int patientId, string identification) =>
            identifications.Add(Tuple.Create(Patient(patientId).Id, identification)) ? $"Patient {patientId} is now found by '{identification}'." : "";

        public string DeletePatientIdentification(Model.noc_context ctx, int patientId, string identification) =>
            identifications.Remove(Tuple.Create(Patient(patientId).Id, identification)) ? $"Patient {patientId} is no longer found by '{identification}'." : "";

        public PatientSearch GetPatientsFromIdentification(Model.noc_context ctx, string identification, int page, int pageSize)
        {
            var found = patients.Where(p => identifications.Contains(Tuple.Create(p.Id, identification))).ToList();
            return new PatientSearch { Patients = Page(found, page, pageSize), Total = found.Count };
        }

        public List<Session> GetSessions(Model.noc_context ctx, int patientId)
        {
            var patient = Patient(patientId);
            return sessions.Where(s => s.PatientId == patient.Id).ToList();
        }

        public Session GetSession(Model.noc_context ctx, int patientId, int sessionId) => Session(patientId, sessionId);

        public List<Action> GetActions(Model.noc_context ctx, int patientId, int sessionId)
        {
            var session = Session(patientId, sessionId);
            return actions.Where(a => a.SessionId == session.Id).ToList();
        }

        public List<Action> GetActionsForPatient(Model.noc_context ctx, int patientId) => ActionsOf(patientId);

        public Action GetAction(Model.noc_context ctx, int patientId, int sessionId, int actionId, int? convertTo)
        {
            var action = Action(patientId, sessionId, actionId);
            if (convertTo == null)
                return action;
            Find(Converters, c => c.FromDataType == action.DataType && c.ToDataType == convertTo, $"converter from {action.DataType} to {convertTo}");
            return new Action { Id = action.Id, SessionId = action.SessionId, DataType = convertTo.Value, Description = action.Description, Data = action.Data, LastModifiedDate = action.LastModifiedDate };
        }

        public Action NewAction(Model.noc_context ctx, int patientId, Action action) => AddAction(Patient(patientId).Id, DateTime.Now, action);

        public Action NewAction(Model.noc_context ctx, Guid patientGuid, Action action) =>
            AddAction(Find(patients, p => p.Guid == patientGuid, "patient " + patientGuid).Id, DateTime.Now, action);

        public Action AddNonCurrentAction(Model.noc_context ctx, int patientId, string createDate, Action action)
        {
            var date = DateTime.Parse(createDate, CultureInfo.InvariantCulture);
            if (date.Date >= DateTime.Today)
                throw new FaultException("A non-current action must be backdated");
            return AddAction(Patient(patientId).Id, date, action);
        }

        public Action PutAction(Model.noc_context ctx, int patientId, int sessionId, int actionId, Action action)
        {
            var stored = Action(patientId, sessionId, actionId);
            action.Id = actionId;
            action.SessionId = sessionId;
            action.LastModifiedDate = DateTime.Now;
            actions[actions.IndexOf(stored)] = action;
            return action;
        }

        public List<Action> GetFilteredActions(Model.noc_context ctx, int patientId, ActionFilter filter) =>
            ActionsOf(patientId).Where(a => (filter.DataTypes == null || filter.DataTypes.Contains(a.DataType))
                && (filter.From == null || a.LastModifiedDate >= filter.From) && (filter.To == null || a.LastModifiedDate <= filter.To)).ToList();

        public ActionSearch GetUpdatedActions(Model.noc_context ctx, string startDateTime, string endDateTime, int[] dataTypes, int page, int pageSize)
        {
            var between = Between(startDateTime, endDateTime);
            var found = actions.Where(a => between(a.LastModifiedDate) && (dataTypes == null || dataTypes.Contains(a.DataType))).ToList();
            return new ActionSearch { Actions = Page(found, page, pageSize), Total = found.Count };
        }

        public List<ActionConverter> GetActionConverters(Model.noc_context ctx, int dataType) =>
            Converters.Where(c => dataType == -1 || c.FromDataType == dataType).ToList();

        public FastView GetFastView(Model.noc_context ctx, int patientId, int sessionId, int actionId) =>
            fastViews.TryGetValue(Action(patientId, sessionId, actionId).Id, out var fastView) ? fastView : throw new FaultException("No fast view for action " + actionId);

        public FastView PutFastView(Model.noc_context ctx, int patientId, int sessionId, int actionId, FastView fastView) =>
            fastViews[Action(patientId, sessionId, actionId).Id] = fastView;

        public NotificationResponse NewNotification(Model.noc_context ctx, Guid patientGuid, Model.Notification notification)
        {
            Find(patients, p => p.Guid == patientGuid, "patient " + patientGuid);
            Find(Categories, c => c == notification.Category, "category " + notification.Category);
            return new NotificationResponse { Guid = Guid.NewGuid() };
        }

        public List<string> GetNotificationCategories(Model.noc_context ctx) => Categories;

        public List<Manufacturer> GetManufacturers(Model.noc_context ctx) => Manufacturers;

        public User GetUser(Model.noc_context ctx, bool getCurrentUser) => new User { UserName = getCurrentUser ? CurrentUser : ctx.UserName };

        public NoahServerSettings GetNoahServerSettings(Model.noc_context ctx) => new NoahServerSettings { Settings = Settings };

        public void PutHipaaLogEntry(Model.noc_context ctx, string logEntry)
        {
            HipaaLog.Add(logEntry);
            Console.WriteLine("HIPAA: " + logEntry);
        }
    }
}
