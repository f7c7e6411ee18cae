using System.Collections.Generic;
using Galteren.DataEntities;
using Galteren.Model.DataEntities;
using Galteren.Utility;

namespace Galteren.PelneLio
{
    /// <summary>
    /// A scheduled visit as the office sends it.
    /// </summary>
    public class RsVisit
    {
        /// <summary>
        /// Strings start as "" and lists as empty, so fields the office leaves out do not reach
        /// Visit and Address as null.
        /// </summary>
        public RsVisit() { Reflection.SetDefaultValues(this); }

        public double VisitPrimekey { get; set; }
        public string CareDate { get; set; }
        public string FromTime { get; set; }
        public string ToTime { get; set; }
        public string ClientName { get; set; }
        public string OffCode { get; set; }
        public string ClientNo { get; set; }
        public string EmpNo { get; set; }
        public string AdmitNo { get; set; }
        public string ClientPhone1 { get; set; }
        public string ClientAddress1 { get; set; }
        public string ClientAddress2 { get; set; }
        public string ClientCity { get; set; }
        public string ClientState { get; set; }
        public string ClientZip { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
        public string Comment { get; set; }
        public Dictionary<string, object> Options { get; set; }
        public string OfficeComment { get; set; }
        public bool IsSkilled { get; set; }
        public string PayerName { get; set; }
        public bool PatientMustAgreeForEvv { get; set; }
        public List<CarePlanTask> AideCareplan { get; set; }
    }

    /// <summary>
    /// A patient found by a search, for an unscheduled visit.
    /// </summary>
    public class RsPatient
    {
        public RsPatient() { Reflection.SetDefaultValues(this); }

        public string ClientName { get; set; }
        public string OffCode { get; set; }
        public string ClientNo { get; set; }
        public string AdmitNo { get; set; }
        public string ClientPhone1 { get; set; }
        public string ClientAddress1 { get; set; }
        public string ClientAddress2 { get; set; }
        public string ClientCity { get; set; }
        public string ClientState { get; set; }
        public string ClientZip { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
        public string OfficeComment { get; set; }
        public bool PatientMustAgreeForEvv { get; set; }
        public List<CarePlanTask> AideCareplan { get; set; }
        public Dictionary<string, object> Options { get; set; }
    }

    /// <summary>
    /// A completed visit as the device sends it with the schedule request.
    /// </summary>
    public class RsVisitCompleted
    {
        public string Guid { get; set; }
        public string OffCode { get; set; }
        public string EmpNo { get; set; }
        public string ClientNo { get; set; }
        public string AdmitNo { get; set; }
        public string FromDateTime { get; set; }
        public string ToDateTime { get; set; }
        public double ArriveLat { get; set; }
        public double ArriveLon { get; set; }
        public double DepartLat { get; set; }
        public double DepartLon { get; set; }
        public byte[] SignatureBytes { get; set; }
        public byte[] VoiceSignatureBytes { get; set; }
        public bool LateDepartFlag { get; set; }
        public string Comment { get; set; }
        public VitalsData Vitals { get; set; }
        public double VisitPrimekey { get; set; }
        /// <summary>
        /// "1" or "0". The two agreement pairs stay null unless the patient must agree for EVV.
        /// </summary>
        public string PatientIsWillingAndAbleToProvideSignature { get; set; }
        public string PatientIsWillingAndAbleToProvideSignatureReason { get; set; }
        public string PatientAgreesWithService { get; set; }
        public string PatientAgreesWithServiceReason { get; set; }
        public string PatientAgreesWithTimeOfService { get; set; }
        public string PatientAgreesWithTimeOfServiceReason { get; set; }
        public List<CarePlanTaskCompleted> CompletedCareplan { get; set; }
    }

    /// <summary>
    /// The arrival the device reports when a visit starts.
    /// </summary>
    public class RsVisitArrive
    {
        public string OffCode { get; set; }
        public string EmpNo { get; set; }
        public string ClientNo { get; set; }
        public string AdmitNo { get; set; }
        public string FromDateTime { get; set; }
        public double ArriveLat { get; set; }
        public double ArriveLon { get; set; }
        public double VisitPrimekey { get; set; }
        public MobileInfo MobileInfo { get; set; }
        /// <summary>
        /// The person's message to the office.
        /// </summary>
        public string SomeMessage { get; set; }
    }
}
