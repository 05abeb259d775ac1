using NoahServerPublic.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Security.Cryptography.X509Certificates;
using Model = Privevex.Noah.Public.Model;
using System.Configuration;
using log4net;
using System.ServiceModel.Configuration;
using Privevex.Noah.RemoteHost.Utils;

namespace Privevex.Noah.RemoteHost.Server
{
    /// <summary>
    /// Client side of the cloud service for the remote host. Each instance keeps one channel,
    /// reuses it and rebuilds it on demand. Public methods turn the public Model types into service
    /// types, using noc_context.FromCtx for the context and the To* helpers for payloads, and map
    /// each result back with the From* helpers.
    /// </summary>
    public class LocalServiceGateway
    {
        /// <summary>
        /// Null until the first service call. After that it is replaced whenever it is found
        /// outside the Created or Opened state.
        /// </summary>
        private INoahCloudService channel;
        readonly ILog log = LogManager.GetLogger(typeof(LocalServiceGateway));

        public LocalServiceGateway()
        {
        }

        /// <summary>
        /// Get the channel factory for the noah cloud service.
        /// 
        /// NB - it *appears* that with WCF there is a lot of 
        /// protection against misconfiguration of the bindings when
        /// you have both a client and a server, however this is not 
        /// the case when there is only a remotehost and no actual 
        /// server, so it is possible to have a server that will not
        /// start due to bad binding/configuration values, and to avoid
        /// this we will be very stringent about missing values. 
        /// </summary>
        static ChannelFactory<INoahCloudService> GetChannelFactory()
        {
            // The binding lookup runs first, so missing binding configuration is reported before
            // the client section is read.
            var binding = GetFirstBasicHttpBinding();

            // get the first CLIENT element from the config file, we only expect a single entry
            var clientSection = (ClientSection)ConfigurationManager.GetSection("system.serviceModel/client");

            if (clientSection.Endpoints.Count == 0)
                throw new ConfigurationErrorsException("Cloud service endpoint is not specified in the configuration file");

            // The factory is created from the endpoint name before the binding checks, so it is
            // returned only if every check below passes. Only the first client endpoint is used;
            // later ones are ignored.
            var factory = new ChannelFactory<INoahCloudService>(clientSection.Endpoints[0].Name);

            // now try to match what we find there with our config file
            if (clientSection.Endpoints[0].Binding == null)
                throw new ConfigurationErrorsException("No binding specified for the end point");

            // Only the first basicHttpBinding is a candidate. The endpoint's bindingConfiguration
            // must name exactly that binding; naming any other binding, even another
            // basicHttpBinding, stops startup here.
            var selectedBinding = new[] { binding }.Where(x => x.Name == clientSection.Endpoints[0].BindingConfiguration).ToList();

            // if we didn't find the binding then we're not going to start up
            if (selectedBinding.Count != 1)
                throw new ConfigurationErrorsException("Was not able to match the end point with the set of bindings");

            // we should have found the proper binding configuration element by now, so attempt to apply it
            selectedBinding[0].ApplyConfiguration(factory.Endpoint.Binding);

            return factory;
        }

        /// <summary>
        /// Find the first basicHttpBinding in section "system.serviceModel/bindings"
        /// </summary>
        /// <returns>The first configured basicHttpBinding</returns>
        static IBindingConfigurationElement GetFirstBasicHttpBinding()
        {
            var section = ConfigurationManager.GetSection("system.serviceModel/bindings");

            if (section == null)
                throw new ConfigurationErrorsException("Bindings have not been configured");

            var bindingCollectionElements = ((BindingsSection)section).BindingCollections;

            if (bindingCollectionElements.Count == 0)
                throw new ConfigurationErrorsException("Bindings have not been configured");

            // Only basicHttpBinding entries are looked at; bindings of other kinds in the section
            // never count.
            var basicHttpBindingCollectionElement = ((BindingsSection)section)["basicHttpBinding"];

            if (basicHttpBindingCollectionElement.ConfiguredBindings.Count == 0)
                throw new ConfigurationErrorsException("basicHttpBinding have not been configured");

            // Only the first configured basicHttpBinding is returned, and any later ones are
            // ignored.
            return basicHttpBindingCollectionElement.ConfiguredBindings[0];
        }
        
        INoahCloudService EnsureChannelIsOpen()
        {
            // A channel is reused only while it is Created or Opened. Any other state (Opening,
            // Closing, Closed, Faulted) builds a whole new factory and channel, because a WCF
            // channel that has faulted or closed cannot be opened again.
            if (channel == null || (((ICommunicationObject)channel).State != CommunicationState.Opened && ((ICommunicationObject)channel).State != CommunicationState.Created))
                channel = CreateChannel();
            return channel;
        }

        /// <summary>
        /// Builds a factory with client and service certificate settings, then creates the channel.
        /// If a cloud reference is configured, that address is used instead of the config-file
        /// endpoint.
        /// </summary>
        INoahCloudService CreateChannel()
        {
            var factory = GetChannelFactory();

            var credentials = factory.Credentials;
            // A non-empty ExternalEntityGUID selects a certificate by subject name from the
            // current user's personal store. A failed lookup stops channel creation here.
            if (!String.IsNullOrEmpty(Properties.Settings.Default.ExternalEntityGUID))
            {
                credentials.ClientCertificate.SetCertificate(StoreLocation.CurrentUser,StoreName.My,
                    X509FindType.FindBySubjectName, Properties.Settings.Default.ExternalEntityGUID);
            }
            else
            {
                // Without ExternalEntityGUID the client certificate comes from a PFX file. The
                // relative path is resolved against the process working directory.
                credentials.ClientCertificate.Certificate = new X509Certificate2("CloudClient.pfx", "<pfx-password>");
            }

            // The service certificate is accepted if it is in the TrustedPeople store or chains to
            // a trusted root.
            credentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.PeerOrChainTrust;

            // The server details are used only to read the cloud reference. When that reference is
            // null, the config-file factory is kept.
            Object[] serverDetails = Helper.GetMainServerDetails();

            if (Helper.CloudRef(serverDetails) != null)
            {
                var hostUrl = Helper.CloudRef(serverDetails).Replace(",", "/");

                // This replaces the factory built from the config file with one that uses a
                // default BasicHttpBinding and the cloud address. The configured binding values
                // and endpoint are dropped on this path.
                factory = new ChannelFactory<INoahCloudService>(new BasicHttpBinding(), new EndpointAddress(hostUrl));

                // Credentials belong to a factory, so the certificate settings made on the
                // discarded factory have to be applied again here.
                credentials = factory.Credentials;
                if (!String.IsNullOrEmpty(Properties.Settings.Default.ExternalEntityGUID))
                {
                    credentials.ClientCertificate.SetCertificate(StoreLocation.CurrentUser, StoreName.My, X509FindType.FindBySubjectName, Properties.Settings.Default.ExternalEntityGUID);
                }
                else
                {
                    credentials.ClientCertificate.Certificate = new X509Certificate2("CloudClient.pfx", "<pfx-password>");
                }

                credentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.PeerOrChainTrust;

                // This path opens the channel right away, and an open failure is thrown to the
                // caller. The config-file path only creates the channel.
                channel = factory.CreateChannel();

                ((ICommunicationObject)channel).Open();
            }

            else
            {
                channel = factory.CreateChannel();
            }

            // A freshly created channel is Created, so it is not opened here; WCF opens it on the
            // first call. This block runs only for a channel in some other non-open state.
            if (((ICommunicationObject)channel).State != CommunicationState.Opened && ((ICommunicationObject)channel).State != CommunicationState.Created)
            {
                try
                {
                    ((ICommunicationObject)channel).Open();
                }

                catch (Exception e)
                {
                    // The open failure is logged and swallowed, and the unopened channel is still
                    // returned. The error then surfaces on the service call, and the next
                    // EnsureChannelIsOpen replaces the channel.
                    log.Error(e.Message, e);
                }
            }

            return channel;
        }

        /// <summary>
        /// Validates a mobile app type string and returns it unchanged. A null value always throws
        /// ArgumentNullException. With acceptEnumAsInt false, an all-digit value such as "1" is
        /// rejected. With acceptEnumAsInt true, an all-digit value passes unchecked, and any other
        /// value must exactly match a MobileAppType name such as "MobileCART". An empty string
        /// counts as all digits, so it is rejected when acceptEnumAsInt is false and passes when it
        /// is true.
        /// </summary>
        private string CheckMobileAppTypeV1_2(string mobileAppType, bool acceptEnumAsInt)
        {
            if(mobileAppType == null)
            {
                throw new ArgumentNullException("mobileAppType", "A valid mobile app type must be specified.");
            }
            else if(acceptEnumAsInt != true)
            {
                if(mobileAppType.All(Char.IsDigit))
                {
                    throw new FormatException($"This version does not accept mobile app types as ints (ex. 1 for MobileCART), " +
                        $"please use the string version of the mobile app type instead (ex. {Model.MobileAppType.MobileCART.ToString()}).");
                }
            }
            else if (mobileAppType.All(Char.IsDigit) == false)
            {
                // Enum.IsDefined with a string is case-sensitive, so "mobilecart" is rejected.
                if(!Enum.IsDefined(typeof(Model.MobileAppType), mobileAppType))
                    throw new FormatException("This version accepts mobile app types as string, as ints were supplied, please convert to string.");
            }

            return mobileAppType;
        }

        public void RegisterApp(Model.IdentityContext ctx, Model.AppRegInfo reginfo)
        {
            // Validation runs before the channel is touched, so a bad app type fails without
            // building a channel or calling the service.
            CheckMobileAppTypeV1_2(reginfo.MobileAppType, true);
            EnsureChannelIsOpen().RegisterApp(Model.noc_context.FromCtx(ctx), reginfo);
        }

        /// <summary>
        /// Get the app permissions of a mobile module via the remotehost
        /// </summary>
        /// <param name="ctx">the context we're trying to work in</param>
        /// <param name="moduleId">module ID</param>
        public List<Model.AppPermission> GetMobileModuleAppPermissions(Model.IdentityContext ctx, int moduleId)
        {
            // The app type checked here is taken from the identity context, not from a parameter.
            CheckMobileAppTypeV1_2(ctx.MobileAppType, true);
            return EnsureChannelIsOpen().GetMobileModuleAppPermissions(Model.noc_context.FromCtx(ctx), moduleId).Select(appPermission => Model.AppPermission.FromAppPermission(appPermission)).ToList();
        }

        public List<Model.AppPermission> GetMobileModuleRequiredFields(Model.IdentityContext ctx, int moduleId)
        {
            CheckMobileAppTypeV1_2(ctx.MobileAppType, true);
            return EnsureChannelIsOpen().GetMobileModuleRequiredFields(Model.noc_context.FromCtx(ctx), moduleId).Select(appPermission => Model.AppPermission.FromAppPermission(appPermission)).ToList();
        }

        /// <summary>
        /// Validate a user.
        /// </summary>
        /// <param name="remoteHostId">Client identifier</param>
        /// <param name="userName">Username</param>
        /// <param name="password">Password</param>
        /// <param name="deviceid">CAN identifier</param>
        /// <returns>valid data only if the input passes checks</returns>
        public UserValidationRequestData ValidateUser(Guid remoteHostId, string userName, string password, string deviceid, string aliasName)
        {
            // Unlike the context-based calls, this passes the raw identifiers along with the
            // configured AppId setting.
            return EnsureChannelIsOpen().ValidateUser(remoteHostId, userName, password, deviceid, aliasName, Properties.Settings.Default.AppId);
        }

        /// <summary>
        /// Put a patient.
        /// </summary>
        /// <param name="ctx">identity context</param>
        /// <param name="patient">the patient to put</param>
        /// <returns>the patient as put</returns>
        public Model.Patient PutPatient(Model.IdentityContext ctx, Model.Patient patient)
        {
            return Model.Patient.FromPatient(
                EnsureChannelIsOpen().PutPatient(Model.noc_context.FromCtx(ctx), Model.Patient.ToPatient(patient)));
        }

        /// <summary>
        /// Get a patient
        /// </summary>
        /// <param name="ctx">identity context</param>
        /// <param name="patientId">patient id</param>
        /// <returns>the patient</returns>
        public Model.Patient GetPatient(Model.IdentityContext ctx, int patientId)
        {
            return Model.Patient.FromPatient(
                EnsureChannelIsOpen().GetPatient(Model.noc_context.FromCtx(ctx), patientId));
        }

        /// <summary>
        /// Create a new patient
        /// </summary>
        /// <param name="ctx">identity context</param>
        /// <param name="patient">the patient</param>
        /// <returns>the new patient (containing Guid and ID)</returns>
        public Model.Patient NewPatient(Model.IdentityContext ctx, Model.Patient patient)
        {
            return Model.Patient.FromPatient(
                EnsureChannelIsOpen().NewPatient(Model.noc_context.FromCtx(ctx), Model.Patient.ToPatient(patient)));
        }

        /// <summary>
        /// Search patients as per the default provided server search method
        /// </summary>
        /// <param name="ctx">identity context</param>
        /// <param name="searchText">search text - can be empty string, can be *, can be substring, paging enabled</param>
        /// <param name="page">page number (first page number)</param>
        /// <param name="pageSize">page size (first page size). Chosen by the client.</param>
        /// <returns></returns>
        public Model.PatientSearch GetPatients(Model.IdentityContext ctx, string searchText, int page, int pageSize)
        {
            return Model.PatientSearch.FromPatientSearch(EnsureChannelIsOpen().GetPatients(Model.noc_context.FromCtx(ctx), searchText, page, pageSize));
        }

        /// <summary>
        /// Get all the sessions for the patient.
        /// </summary>
        /// <param name="ctx">identity context</param>
        /// <param name="patientId">patient</param>
        /// <returns>all the sessions for this patient</returns>
        public List<Model.Session> GetSessions(Model.IdentityContext ctx, int patientId)
        {
            return EnsureChannelIsOpen().GetSessions(Model.noc_context.FromCtx(ctx), patientId).Select(x => Model.Session.FromSession(x)).ToList();
        }

        /// <summary>
        /// Get a specified session.
        /// </summary>
        /// <param name="ctx">identity context</param>
        /// <param name="patientId">patient</param>
        /// <param name="sessionId">session ID</param>
        /// <returns>the session</returns>
        public Model.Session GetSession(Model.IdentityContext ctx, int patientId, int sessionId)
        {
            return Model.Session.FromSession(EnsureChannelIsOpen().GetSession(Model.noc_context.FromCtx(ctx), patientId, sessionId));
        }

        /// <summary>
        /// Get all actions in a session.
        /// </summary>
        /// <param name="ctx">identity context</param>
        /// <param name="patientId">patient ID</param>
        /// <param name="sessionId">session ID</param>
        /// <returns>the list of actions in the session</returns>
        public List<Model.Action> GetActions(Model.IdentityContext ctx, int patientId, int sessionId)
        {
            return EnsureChannelIsOpen().GetActions(Model.noc_context.FromCtx(ctx), patientId, sessionId).Select(x => Model.Action.FromAction(x)).ToList();
        }

        /// <summary>
        /// Get actions for a patient.
        /// </summary>
        /// <param name="ctx">identity context</param>
        /// <param name="patientId">patient ID</param>
        /// <returns>the list of actions</returns>
        public List<Model.Action> GetActionsForPatient(Model.IdentityContext ctx, int patientId)
        {
            return EnsureChannelIsOpen().GetActionsForPatient(Model.noc_context.FromCtx(ctx), patientId).Select(x => Model.Action.FromAction(x)).ToList();
        }

        /// <summary>
        /// Get an action.
        /// </summary>
        /// <param name="ctx">identity context</param>
        /// <param name="patientId">patient ID</param>
        /// <param name="sessionId">session ID</param>
        /// <param name="actionId">action ID</param>
        /// <param name="convertTo">convert to the specified action type, or null to do no conversion</param>
        /// <returns></returns>
        public Model.Action GetAction(Model.IdentityContext ctx, int patientId, int sessionId, int actionId, Int32? convertTo)
        {                      
            return Model.Action.FromAction(EnsureChannelIsOpen().GetAction(Model.noc_context.FromCtx(ctx), patientId, sessionId, actionId, convertTo));
        }

        /// <summary>
        /// Create a new action
        /// </summary>
        /// <param name="ctx">identity context</param>
        /// <param name="patientId">patient</param>
        /// <param name="action">action</param>
        /// <returns>the new action</returns>
        public Model.Action NewAction(Model.IdentityContext ctx, int patientId, Model.Action action)
        {
            return Model.Action.FromAction(
                EnsureChannelIsOpen().NewAction(Model.noc_context.FromCtx(ctx), patientId, Model.Action.ToAction(action)));
        }

        /// <summary>
        /// Create a new action.
        /// </summary>
        /// <param name="ctx">identity context</param>
        /// <param name="patientGuid">patient</param>
        /// <param name="action">action</param>
        /// <returns>the new action</returns>
        public Model.Action NewAction(Model.IdentityContext ctx, Guid patientGuid, Model.Action action)
        {
            return Model.Action.FromAction(
                EnsureChannelIsOpen().NewAction(Model.noc_context.FromCtx(ctx), patientGuid, Model.Action.ToAction(action)));
        }

        /// <summary>
        /// Put an action
        /// </summary>
        /// <param name="ctx">identity context</param>
        /// <param name="patientId">patient ID</param>
        /// <param name="sessionId">session ID</param>
        /// <param name="actionId">action ID</param>
        /// <param name="action">action</param>
        /// <returns>the action as put on the server</returns>
        public Model.Action PutAction(Model.IdentityContext ctx, int patientId, int sessionId, int actionId, Model.Action action)
        {
            return Model.Action.FromAction(
                EnsureChannelIsOpen().PutAction(Model.noc_context.FromCtx(ctx), patientId, sessionId, actionId, Model.Action.ToAction(action)));
        }

        /// <summary>
        /// Get the fast view.
        /// </summary>
        /// <param name="ctx">identity context</param>
        /// <param name="patientId">patient ID</param>
        /// <param name="sessionId">session ID</param>
        /// <param name="actionId">action ID</param>
        /// <returns>the data</returns>
        public Model.FastView GetFastView(Model.IdentityContext ctx, int patientId, int sessionId, int actionId)
        {
            return Model.FastView.FromFastView(EnsureChannelIsOpen().GetFastView(Model.noc_context.FromCtx(ctx), patientId, sessionId, actionId));
        }

        /// <summary>
        /// Add a fast view.
        /// </summary>
        /// <param name="ctx">identity context</param>
        /// <param name="patientId">patient ID</param>
        /// <param name="sessionId">session ID</param>
        /// <param name="actionId">action ID</param>
        /// <param name="fastView">data</param>
        /// <returns>the data as added</returns>
        public Model.FastView PutFastView(Model.IdentityContext ctx, int patientId, int sessionId, int actionId, Model.FastView fastView)
        {
            return Model.FastView.FromFastView(EnsureChannelIsOpen().PutFastView(Model.noc_context.FromCtx(ctx), patientId, sessionId, actionId, Model.FastView.ToFastView(fastView)));
        }

        /// <summary>
        /// Post a notification.
        /// </summary>
        /// <param name="ctx">identity context</param>
        /// <param name="patientGuid">patient Guid</param>
        /// <returns>the Guid of the notification</returns>
        public Model.NotificationResponse NewNotification(Model.IdentityContext ctx, Guid patientGuid, Model.Notification notification)
        {
            // The notification is sent as given, and only the response is mapped back.
            return Model.NotificationResponse.FromNotificationResponse(EnsureChannelIsOpen().NewNotification(Model.noc_context.FromCtx(ctx), patientGuid, notification));
        }

        /// <summary>
        /// Get a list of notification categories
        /// </summary>
        /// <param name="ctx">identity context</param>
        /// <returns>the list of notification categories</returns>
        public IEnumerable<string> GetNotificationCategories(Model.IdentityContext ctx)
        {
            // The service's sequence is returned as is, with no mapping into Model types.
            return EnsureChannelIsOpen().GetNotificationCategories(Model.noc_context.FromCtx(ctx));
        }

        public List<Model.Manufacturer> GetManufacturers(Model.IdentityContext ctx)
        {
            return EnsureChannelIsOpen().GetManufacturers(Model.noc_context.FromCtx(ctx)).Select(manufacturer => Model.Manufacturer.FromManufacturer(manufacturer)).ToList();
        }

        public List<Model.ActionConverter> GetActionconverters(Model.IdentityContext ctx)
        {
            return EnsureChannelIsOpen().GetActionConverters(Model.noc_context.FromCtx(ctx), -1).Select(ac => Model.ActionConverter.FromActionConverter(ac)).ToList();
        }

        /// <summary>
        /// Unregister an app.
        /// </summary>
        /// <param name="ctx">identity context</param>
        /// <param name="moduleId">module ID</param>
        public void UnregisterApp(Model.IdentityContext ctx, int moduleId)
        {
            EnsureChannelIsOpen().UnregisterApp(Model.noc_context.FromCtx(ctx));
        }

        /// <summary>
        /// Get actions with a filter.
        /// </summary>
        /// <param name="ctx">identity context</param>
        /// <param name="patientId">patient ID</param>
        /// <param name="filter">the filter limits that the actions must match</param>
        /// <returns>the set of actions that match the filter limits</returns>
        public List<Model.Action> GetFilteredActions(Model.IdentityContext ctx, int patientId, Model.ActionFilter filter)
        {
            return EnsureChannelIsOpen().GetFilteredActions(
                Model.noc_context.FromCtx(ctx), patientId, Model.ActionFilter.ToActionFilter(filter))
                    .Select(x => Model.Action.FromAction(x)).ToList();
        }

        /// <summary>
        /// Get actions which are updated in a paging environment.
        /// startDateTime and endDateTime can be null. In such case application takes EpochTime as startDateTime and Currenttime as endDateTime.
        /// pageSize and pageNo can be 0. These are optional parameters. 
        /// </summary>
        /// <param name="ctx">identity context</param>        
        /// <param name="startDateTime">start date and time to be queried</param>
        /// <param name="endDateTime">end date and time to be queried</param>
        /// <param name="DataTypes">Datatypes</param>
        /// <returns></returns>
        public Model.ActionSearch GetUpdatedActions(Model.IdentityContext ctx, string startDateTime,
            string endDateTime, Int32[] DataTypes, int page, int pageSize)
        {
            // Date strings, data types and paging values go through unchanged, so the service
            // applies any defaults for null dates or zero paging.
            return Model.ActionSearch.FromActionSearch(EnsureChannelIsOpen()
                .GetUpdatedActions(Model.noc_context.FromCtx(ctx), startDateTime, endDateTime, DataTypes, page, pageSize));
        }

        /// <summary>
        /// Get patients which are updated in a paging environment
        /// </summary>
        /// <param name="ctx">identity context</param>        
        /// <param name="startDateTime">start date and time to be queried</param>
        /// <param name="endDateTime">end date and time to be queried</param>
        /// <returns></returns>
        public Model.PatientSearch GetUpdatedPatients(Model.IdentityContext ctx, string startDateTime, string endDateTime, int page, int pageSize)
        {
            return Model.PatientSearch.FromPatientSearch(EnsureChannelIsOpen()
                .GetUpdatedPatients(Model.noc_context.FromCtx(ctx), startDateTime, endDateTime, page, pageSize));
        }

        /// <summary>
        /// Puts a patient identification, returning a non null string with instructions
        /// </summary>
        /// <param name="ctx">identity context</param>
        /// <param name="patientId">patient id</param>
        /// <param name="identification">the alias to add for this patient</param>
        /// <returns>instructions, or empty if the address identification was already found</returns>
        public string PutPatientIdentification(Model.IdentityContext ctx, int patientId, string identification)
        {
            return EnsureChannelIsOpen().PutPatientIdentification(Model.noc_context.FromCtx(ctx), patientId, identification);
        }

        /// <summary>
        /// Deletes a patient identification, returning a non null string with instructions
        /// </summary>
        /// <param name="ctx">identity context</param>
        /// <param name="patientId">patient id</param>
        /// <param name="identification">the identification to delete for this patient</param>
        /// <returns>instructions, or empty if the address identification was already found</returns>
        public string DeletePatientIdentification(Model.IdentityContext ctx, int patientId, string identification)
        {
            return EnsureChannelIsOpen().DeletePatientIdentification(Model.noc_context.FromCtx(ctx), patientId, identification);
        }

        /// <summary>
        /// Search patients as per the default provided server search method
        /// </summary>
        /// <param name="ctx">identity context</param>
        /// <param name="identification">the identification to find patients by</param>
        /// <param name="page">this is 1-based</param>
        /// <param name="pageSize">1 or greater</param>
        /// <returns></returns>
        public Model.PatientSearch GetPatientsFromIdentification(Model.IdentityContext ctx, string identification, int page, int pageSize)
        {
            return Model.PatientSearch.FromPatientSearch(EnsureChannelIsOpen().GetPatientsFromIdentification(Model.noc_context.FromCtx(ctx), identification, page, pageSize));
        }

        /// <summary>
        /// Get the calling user or specified user.
        /// </summary>
        /// <param name="ctx">identity context</param>
        /// <param name="getCurrentUser">
        /// flag to indicate whether currentuser to be pulled from properties
        /// if true, property takes the current user name associated with the server, else it takes empty or given username.
        /// </param>
        /// <returns></returns>
        public Model.User GetUser(Model.IdentityContext ctx, bool getCurrentUser)
        {
            return Model.User.FromUser(EnsureChannelIsOpen().GetUser(Model.noc_context.FromCtx(ctx), getCurrentUser));
        }

        /// <summary>
        /// Get available settings for server.
        /// </summary>
        /// <param name="ctx">identity context</param>        
        /// <returns></returns>
        public Model.NoahServerSettings GetNoahServerSettings(Model.IdentityContext ctx)
        {
            return Model.NoahServerSettings.FromNoahServerSettings(EnsureChannelIsOpen().GetNoahServerSettings(Model.noc_context.FromCtx(ctx)));
        }

        /// <summary>
        /// Send a line of HIPAA compliant information to the server
        /// </summary>
        /// <param name="ctx">identity context</param>
        /// <param name="logEntry">a single line of CSV on the subjects: who, what, when, where, why, how, for HIPAA</param>
        public void PutHipaaLogEntry(Model.IdentityContext ctx, string logEntry)
        {
            EnsureChannelIsOpen().PutHipaaLogEntry(Model.noc_context.FromCtx(ctx), logEntry);
        }

        /// <summary>
        /// Add a 'non-current' action; i.e. it must be backdated.
        /// 
        /// it is not possible to insert current data via this method, the 
        /// action must not be assigned to the current treatments session but will
        /// instead get stored in a backdated session.
        /// </summary>
        /// <param name="ctx">user context</param>
        /// <param name="patientId">patient to store against</param>
        /// <param name="createDate">backdate to use</param>
        /// <param name="action">the action to store</param>
        /// <returns>the action that was stored</returns>
        public Model.Action AddNonCurrentAction(Model.IdentityContext ctx, int patientId, string createDate, Model.Action action)
        {
            // The create date is passed as a string and is not parsed here, so the service decides
            // what counts as backdated.
            return Model.Action.FromAction(EnsureChannelIsOpen()
                .AddNonCurrentAction(Model.noc_context.FromCtx(ctx), patientId, createDate, Model.Action.ToAction(action)));
        }
    }
}
