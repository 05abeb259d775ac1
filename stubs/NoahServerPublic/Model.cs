// Stand-in for the Noah cloud server's public (wire) model, NoahServerPublic.Model, which cannot be
// had here: the types that the gateway and the cloud service exchange, with the members they use.
using System;
using System.Collections.Generic;

namespace NoahServerPublic.Model
{
    public class Patient
    {
        public int Id { get; set; }
        public Guid Guid { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime LastModifiedDate { get; set; }
    }

    public class PatientSearch
    {
        public List<Patient> Patients { get; set; }
        public int Total { get; set; }
    }

    public class Session
    {
        public int Id { get; set; }
        public int PatientId { get; set; }
        public DateTime CreateDate { get; set; }
    }

    public class Action
    {
        public int Id { get; set; }
        public int SessionId { get; set; }
        public int DataType { get; set; }
        public string Description { get; set; }
        public string Data { get; set; }
        public DateTime LastModifiedDate { get; set; }
    }

    public class ActionSearch
    {
        public List<Action> Actions { get; set; }
        public int Total { get; set; }
    }

    public class ActionFilter
    {
        public int[] DataTypes { get; set; }
        public DateTime? From { get; set; }
        public DateTime? To { get; set; }
    }

    public class FastView
    {
        public string Data { get; set; }
    }

    public class AppPermission
    {
        public string Name { get; set; }
    }

    public class Manufacturer
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class ActionConverter
    {
        public int FromDataType { get; set; }
        public int ToDataType { get; set; }
    }

    public class NotificationResponse
    {
        public Guid Guid { get; set; }
    }

    public class User
    {
        public string UserName { get; set; }
    }

    public class NoahServerSettings
    {
        public Dictionary<string, string> Settings { get; set; }
    }

    public class UserValidationRequestData
    {
        public bool IsValid { get; set; }
        public string UserName { get; set; }
    }
}
