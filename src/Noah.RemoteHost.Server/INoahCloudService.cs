/*
 * The WCF service contract lists the operations the gateway invokes on the cloud service. All
 * operations except ValidateUser take a noc_context first. Parameters and results mostly use the
 * wire types of NoahServerPublic.Model, while the context, AppRegInfo and Notification come from
 * the public model. The Action alias makes Action mean the wire type here, not System.Action.
 * Lists are paged with page and pageSize, and date ranges are passed as strings.
 */
using NoahServerPublic.Model;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Model = Privevex.Noah.Public.Model;
using Action = NoahServerPublic.Model.Action;

namespace Privevex.Noah.RemoteHost.Server
{
    /// <summary>
    /// The Noah cloud service, as the gateway calls it.
    /// </summary>
    [ServiceContract]
    public interface INoahCloudService
    {
        /// <summary>
        /// A void operation without IsOneWay is still request-reply in WCF, so the caller waits for
        /// the service's reply.
        /// </summary>
        [OperationContract]
        void RegisterApp(Model.noc_context ctx, Model.AppRegInfo reginfo);

        [OperationContract]
        void UnregisterApp(Model.noc_context ctx);

        [OperationContract]
        List<AppPermission> GetMobileModuleAppPermissions(Model.noc_context ctx, int moduleId);

        [OperationContract]
        List<AppPermission> GetMobileModuleRequiredFields(Model.noc_context ctx, int moduleId);

        /// <summary>
        /// This is the one operation without a noc_context; it identifies the caller by remote host
        /// id, credentials, device, alias and app id instead.
        /// </summary>
        [OperationContract]
        UserValidationRequestData ValidateUser(Guid remoteHostId, string userName, string password, string deviceid, string aliasName, string appId);

        [OperationContract]
        Patient PutPatient(Model.noc_context ctx, Patient patient);

        [OperationContract]
        Patient GetPatient(Model.noc_context ctx, int patientId);

        [OperationContract]
        Patient NewPatient(Model.noc_context ctx, Patient patient);

        [OperationContract]
        PatientSearch GetPatients(Model.noc_context ctx, string searchText, int page, int pageSize);

        /// <summary>
        /// The start and end times are strings rather than DateTime, so their format is left to the
        /// caller and the service.
        /// </summary>
        [OperationContract]
        PatientSearch GetUpdatedPatients(Model.noc_context ctx, string startDateTime, string endDateTime, int page, int pageSize);

        [OperationContract]
        string PutPatientIdentification(Model.noc_context ctx, int patientId, string identification);

        [OperationContract]
        string DeletePatientIdentification(Model.noc_context ctx, int patientId, string identification);

        [OperationContract]
        PatientSearch GetPatientsFromIdentification(Model.noc_context ctx, string identification, int page, int pageSize);

        [OperationContract]
        List<Session> GetSessions(Model.noc_context ctx, int patientId);

        [OperationContract]
        Session GetSession(Model.noc_context ctx, int patientId, int sessionId);

        [OperationContract]
        List<Action> GetActions(Model.noc_context ctx, int patientId, int sessionId);

        [OperationContract]
        List<Action> GetActionsForPatient(Model.noc_context ctx, int patientId);

        /// <summary>
        /// convertTo is nullable, so callers may pass null in place of a value.
        /// </summary>
        [OperationContract]
        Action GetAction(Model.noc_context ctx, int patientId, int sessionId, int actionId, int? convertTo);

        /// <summary>
        /// WCF needs each operation name in a contract to be unique, so each overload gets its own
        /// Name; removing the Name would make the contract invalid when the service loads.
        /// </summary>
        [OperationContract(Name = "NewActionByPatientId")]
        Action NewAction(Model.noc_context ctx, int patientId, Action action);

        /// <summary>
        /// This overload finds the patient by Guid instead of by int id; the wire operation is
        /// NewActionByPatientGuid.
        /// </summary>
        [OperationContract(Name = "NewActionByPatientGuid")]
        Action NewAction(Model.noc_context ctx, Guid patientGuid, Action action);

        /// <summary>
        /// The creation date is passed as a string; the example sends round-trip "o" format.
        /// </summary>
        [OperationContract]
        Action AddNonCurrentAction(Model.noc_context ctx, int patientId, string createDate, Action action);

        [OperationContract]
        Action PutAction(Model.noc_context ctx, int patientId, int sessionId, int actionId, Action action);

        [OperationContract]
        List<Action> GetFilteredActions(Model.noc_context ctx, int patientId, ActionFilter filter);

        /// <summary>
        /// dataTypes and the string date range narrow the result; paging works as in
        /// GetUpdatedPatients.
        /// </summary>
        [OperationContract]
        ActionSearch GetUpdatedActions(Model.noc_context ctx, string startDateTime, string endDateTime, int[] dataTypes, int page, int pageSize);

        [OperationContract]
        List<ActionConverter> GetActionConverters(Model.noc_context ctx, int dataType);

        [OperationContract]
        FastView GetFastView(Model.noc_context ctx, int patientId, int sessionId, int actionId);

        [OperationContract]
        FastView PutFastView(Model.noc_context ctx, int patientId, int sessionId, int actionId, FastView fastView);

        /// <summary>
        /// The patient is addressed by Guid, and the notification is the public model type, not a
        /// wire type.
        /// </summary>
        [OperationContract]
        NotificationResponse NewNotification(Model.noc_context ctx, Guid patientGuid, Model.Notification notification);

        [OperationContract]
        List<string> GetNotificationCategories(Model.noc_context ctx);

        [OperationContract]
        List<Manufacturer> GetManufacturers(Model.noc_context ctx);

        [OperationContract]
        User GetUser(Model.noc_context ctx, bool getCurrentUser);

        [OperationContract]
        NoahServerSettings GetNoahServerSettings(Model.noc_context ctx);

        /// <summary>
        /// Takes a free-text entry and returns nothing, so the caller gets no confirmation beyond
        /// the call completing.
        /// </summary>
        [OperationContract]
        void PutHipaaLogEntry(Model.noc_context ctx, string logEntry);
    }
}
