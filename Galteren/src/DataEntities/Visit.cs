/*
 * Holds one scheduled care visit: schedule, client, task and evidence fields serialized with
 * Newtonsoft.Json, plus status and display helpers computed from them. Signature points, signature
 * image bytes and voice bytes are kept out of the JSON and stored through FileHelper under keys
 * built from Guid, so Guid has to be set before any of them is read or written. The static and
 * instance converters map RsVisit and RsPatient records into visits, and visits back into RsVisit
 * and RsVisitCompleted records, where the stored signature data is read back. Derived From and To
 * times are parsed once and cached on the instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

using Xamarin.Forms;
using Newtonsoft.Json;

using Galteren.PelneLio;
using Galteren.Utility;

namespace Galteren.DataEntities
{
    public class Visit
    {
        /// <summary>
        /// ClientAddress is created here so that ConvertGalterenVisitToRsVisit can read its fields
        /// on a fresh visit without hitting a null reference.
        /// </summary>
        public Visit()
        {
            ClientAddress = new Address();
            Reflection.SetDefaultValues(this);
        }

        /// <summary>
        /// Selects which groups GetReasons collects: EvvItems covers the three patient-agreement
        /// reasons, Tasks covers per-task reasons, and All returns both.
        /// </summary>
        public enum ReasonType
        {
            EvvItems,
            Tasks,
            All,
        }

        #region Visit Fields
        public string Date { get; set; }
        public string FromTime { get; set; }
        public string ToTime { get; set; }
        /// <summary>
        /// Free-form options from the server; VitalsRequired reads the "TakeVitalsBool" entry from
        /// it, and the dictionary may be null.
        /// </summary>
        public Dictionary<string, object> Options { get; set; }

        [JsonIgnore]
        public bool VitalsRequired
        {
            get
            {
                // Starts as null so that a missing Options dictionary (where the ?. call is
                // skipped) and a missing key both fall through to false; a present key must hold a
                // boxed bool or the cast throws.
                object obj = null;
                ///returns true if key found, TryGetValue will set value to null if not found
                Options?.TryGetValue("TakeVitalsBool", out obj);
                return (bool)(obj ?? false);
            }
        }

        public string ClientName { get; set; }
        public string OffCode { get; set; }
        public string EmpNo { get; set; }
        public string ClientNo { get; set; }
        public string AdmitNo { get; set; }
        public Address ClientAddress { get; set; }
        /// <summary>
        /// With DefaultValueHandling.Ignore, Newtonsoft leaves a property out of the JSON when its
        /// value equals its DefaultValue, which keeps serialized visits small.
        /// </summary>
        [DefaultValue(""), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ClientPhone1 { get; set; }
        [DefaultValue(""), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ClientComment { get; set; }
        /// <summary>
        /// Also the suffix of the storage keys ("vb", "sp", "sb" plus Guid) for the signature
        /// properties, so changing it after saving points those properties at different entries.
        /// </summary>
        [DefaultValue(""), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Guid { get; set; }
        [JsonIgnore]
        public bool IsComplete
        {
            // A visit with no tasks counts as complete once an arrival time is recorded; otherwise
            // every task must be either done or left not done, e.g. tasks (done, left-not-done,
            // neither) gives false until the third is resolved.
            get
            {
                if (Tasks.Count == 0)
                {
                    return !string.IsNullOrEmpty(ArrivalTime);
                }

                foreach (GalterenTask et in Tasks)
                {
                    if (!et.LeftNotDone && !et.IsDone)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        [JsonIgnore]
        public bool AllTasksNotDone
        {
            // True when no task is done, which also makes it true for an empty task list.
            get
            {
                foreach (GalterenTask et in Tasks)
                {
                    if (et.IsDone)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Returns one tab-indented description per task left not done without a non-blank reason,
        /// separated by newlines, e.g. "Bath" and "Meal" give "\tBath\n\tMeal"; returns an empty
        /// string when every such task has a reason.
        /// </summary>
        public string NotDoneTasksWithoutReasons()
        {
            string rv = "";

            foreach (GalterenTask et in Tasks)
                if (et.LeftNotDone && string.IsNullOrWhiteSpace(et.ReasonNotDone))
                    rv += (rv == "" ? "\t" : "\n\t") + et.Description;

            return rv;
        }

        /// <summary>
        /// NameAndTime subtracts Arrival from Departure, so both must be set for a meaningful
        /// duration.
        /// </summary>
        public DateTime Arrival { get; set; }
        public DateTime Departure { get; set; }
        public VitalsData Vitals { get; set; }
        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool LateDepartFlag { get; set; }
        [DefaultValue(""), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ArrivalTime { get; set; }
        [DefaultValue(""), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string DepartureTime { get; set; }
        [DefaultValue(0d), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double ArriveLat { get; set; }
        [DefaultValue(0d), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double ArriveLon { get; set; }
        [DefaultValue(0d), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double DepartLat { get; set; }
        [DefaultValue(0d), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double DepartLon { get; set; }
        [DefaultValue(""), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Comment { get; set; }
        [DefaultValue(""), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string CarePlanComment { get; set; }
        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool IsSkilled { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string PayerName { get; set; }
        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool PatientMustAgreeForEvv { get; set; }
        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool PatientAgreesWithService { get; set; }
        [DefaultValue(""), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string PatientAgreesWithServiceReason { get; set; }
        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool PatientAgreesWithTimeOfService { get; set; }
        [DefaultValue(""), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string PatientAgreesWithTimeOfServiceReason { get; set; }
        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool PatientIsWillingAndAbleToProvideSignature { get; set; }
        [DefaultValue(""), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string PatientIsWillingAndAbleToProvideSignatureReason { get; set; }
        public double VisitPrimekey { get; set; }
        [DefaultValue(""), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string AudioFilePath { get; set; }

        [JsonIgnore]
        public byte[] VoiceSignatureBytes
        {
            get
            {
                // In design mode nothing is read from storage and null is returned, unlike the
                // runtime path, which yields an empty array when nothing is stored.
                if (DesignMode.IsDesignModeEnabled) return null;
                return FileHelper.CryptoRetrieveOrNull<byte[]>("vb" + Guid, "VoiceSignatureBytes") ?? Array.Empty<Byte>();
            }
            // A null value removes the stored entry; any other array replaces it through
            // CryptoPersist under "vb" plus Guid.
            set
            {
                if (DesignMode.IsDesignModeEnabled) return;
                if (value == null || value == Array.Empty<Byte>())
                    FileHelper.Delete("vb" + Guid);
                else
                    FileHelper.CryptoPersist(value, "vb" + Guid);
            }
        }

        /// <summary>
        /// For compatatability with Xamarin Point[] -- serialization class of points
        /// </summary>
        [JsonIgnore]
        public Point[] PointsForSignature
        {
            get
            {
                // Each read decodes the packed bytes kept in SerializationPoints back into Point
                // values; an empty or missing store gives an empty array.
                return SPsToPoints(SerializationPoints);
            }
            set
            {
                // Points are packed into four bytes each before storing; in design mode the
                // assignment is ignored.
                if (!DesignMode.IsDesignModeEnabled)
                    SerializationPoints = PointsToSPs(value);
            }
        }

        /// <summary>
        /// byte[] of serialization points to conserve space
        /// </summary>
        [JsonIgnore]
        private byte[] SerializationPoints
        {
            // Private packed form behind PointsForSignature, stored under "sp" plus Guid in the
            // same way as the other signature byte properties.
            get
            {
                if (DesignMode.IsDesignModeEnabled) return null;
                return FileHelper.CryptoRetrieveOrNull<byte[]>("sp" + Guid, "SerializationPoints") ?? Array.Empty<Byte>();
            }
            set
            {
                if (DesignMode.IsDesignModeEnabled) return;
                if (value == null || value == Array.Empty<Byte>())
                    FileHelper.Delete("sp" + Guid);
                else
                    FileHelper.CryptoPersist(value, "sp" + Guid);
            }
        }

        /// <summary>
        /// Parse out points as serializable bytes
        /// </summary>
        private byte[] PointsToSPs(Point[] points)
        {
            // Null and empty input both produce an empty array, which the SerializationPoints
            // setter stores in place of an encoded value.
            if (points == null || points.Length == 0)
                return Array.Empty<Byte>();

            // Four bytes per point: two for X and two for Y, so 10 points take 40 bytes.
            byte[] sps = new byte[points.Length * 2 * 2];
            for (int i = 0; i < points.Length; i++)
            {
                // Casting the double coordinates to Int16 drops any fractional part, so decoded
                // points come back as whole numbers.
                byte[] x = BitConverter.GetBytes((Int16)points[i].X);
                byte[] y = BitConverter.GetBytes((Int16)points[i].Y);
                int index = i * 2 * 2; ///point index * 2 values per point * 2 bytes per value
                // On little-endian hardware BitConverter returns the low byte first, so writing
                // index 1 then 0 stores each value high byte first, which is the order SPsToPoints
                // rebuilds with a shift by 8.
                sps[index] = x[1];
                sps[index + 1] = x[0];
                sps[index + 2] = y[1];
                sps[index + 3] = y[0];
            }
            return sps;
        }

        /// <summary>
        /// Get points for visit and decode from bytes back to Point[]
        /// </summary>
        private Point[] SPsToPoints(byte[] sps)
        {
            if (DesignMode.IsDesignModeEnabled) return null;

            if (sps == null || sps.Length == 0)
                return Array.Empty<Point>();

            // Integer division drops any trailing bytes that don't make a full four-byte point,
            // e.g. 41 bytes decode to 10 points.
            int n = sps.Length / (2 * 2); ///2 values per point * 2 bytes per value
            Point[] points = new Point[n];
            // Each value is rebuilt as (high << 8) | low and cast back to Int16 to restore
            // negatives, e.g. bytes 01 2C FF FE give X = 300 and Y = 0xFFFE, which the cast turns
            // into -2.
            for (int i = 0; i < n; i++)
                points[i] = new Point(
                    (Int16)((sps[i * 2 * 2] << 8) | sps[(i * 2 * 2) + 1]),
                    (Int16)((sps[(i * 2 * 2) + 2] << 8) | sps[(i * 2 * 2) + 3]));
            return points;
        }

        /// <summary>
        /// Reports how much smaller and faster the packed byte form is than a JSON Point array,
        /// before and after compression, with each step timed by its own Stopwatch.
        /// </summary>
        public string AnalyzePointCompression(Point[] points)
        {
            ///points
            Stopwatch pointsSerializeSW = Stopwatch.StartNew();
            string pointsSerialized = Utility.JSONUtil.Serialize(points);
            pointsSerializeSW.Stop();
            long pointsSerializeTime = pointsSerializeSW.ElapsedMilliseconds;

            Stopwatch pointsCompressSW = Stopwatch.StartNew();
            byte[] pointsCompressed = PelneLio.Compression.Compress(pointsSerialized);
            pointsCompressSW.Stop();
            long pointsCompressTime = pointsCompressSW.ElapsedMilliseconds;

            ///SerializationPoints
            Stopwatch spSerializeSW = Stopwatch.StartNew();
            // Reads the packed bytes already stored for this visit, not an encoding of the points
            // argument, so the comparison is only like-for-like when the argument is the saved
            // signature.
            string SPsSerialized = Utility.JSONUtil.Serialize(SerializationPoints);
            spSerializeSW.Stop();
            long spSerializeTime = spSerializeSW.ElapsedMilliseconds;

            Stopwatch spCompressSW = Stopwatch.StartNew();
            byte[] SPsCompressed = PelneLio.Compression.Compress(SPsSerialized);
            spCompressSW.Stop();
            long spCompressTime = spCompressSW.ElapsedMilliseconds;

            Stopwatch spv1SW = Stopwatch.StartNew();
            SPsToPoints(SerializationPoints);
            spv1SW.Stop();
            long spv1Time = spv1SW.ElapsedMilliseconds;

            Stopwatch spv2SW = Stopwatch.StartNew();
            PointsToSPs(PointsForSignature);
            spv2SW.Stop();
            long spv2Time = spv2SW.ElapsedMilliseconds;

            // Positive values mean the packed form is smaller; the percentage is relative to the
            // Point-array size, e.g. 1000 versus 400 characters gives 600 and 60%.
            int density = pointsSerialized.Length - SPsSerialized.Length;
            float densityPercent = (float)density / pointsSerialized.Length * 100;
            int densityComp = pointsCompressed.Length - SPsCompressed.Length;
            float densityPercentComp = (float)densityComp / pointsCompressed.Length * 100;

            return $"SerializedPoints - SerializedSP: {density} bytes. %{densityPercent}\n" +
                $"CompressedPoints - CompressedSP: {densityComp} bytes. %{densityPercentComp}\n" +
                $"Timing (Points[serialize, compress], SP[serialize, compress]): [{pointsSerializeTime}, {pointsCompressTime}], [{spSerializeTime}, {spCompressTime}]\n" +
                $"Timing (SP -> Points, Points -> SP, SP -> Points v2): {spv1Time}, {spv2Time}";
        }

        /// <summary>
        /// Stored under "sb" plus Guid; the getter returns an empty array when nothing is stored
        /// and null in design mode.
        /// </summary>
        [JsonIgnore]
        public byte[] SignatureBytes
        {
            get
            {
                if (DesignMode.IsDesignModeEnabled) return null;
                return FileHelper.CryptoRetrieveOrNull<byte[]>("sb" + Guid, "SignatureBytes") ?? Array.Empty<Byte>();
            }
            set
            {
                if (DesignMode.IsDesignModeEnabled) return;
                if (value == null || value == Array.Empty<Byte>())
                    FileHelper.Delete("sb" + Guid);
                else
                    FileHelper.CryptoPersist(value, "sb" + Guid);
            }
        }
        #endregion

        #region Visit Methods
        /// <summary>
        /// Public field that the RsVisit and RsPatient converters replace with a new list built
        /// from the incoming care plan.
        /// </summary>
        public List<GalterenTask> Tasks = new List<GalterenTask>();
        public int NumTasks { get { return Tasks.Count; } }

        public string VisitAnalysis()
        {
            Stopwatch serializeSW = Stopwatch.StartNew();
            // Serializing this visit leaves out the JsonIgnore signature properties. The RsVisit
            // size reported below comes from ConvertGalterenVisitToRsVisit.
            string serialized = Utility.JSONUtil.Serialize(this);
            serializeSW.Stop();
            // ElapsedMilliseconds is a whole number, so steps that finish in under a millisecond
            // report 0.
            long serializeTime = serializeSW.ElapsedMilliseconds;

            Stopwatch compressionSW = Stopwatch.StartNew();
            byte[] compressed = PelneLio.Compression.Compress(serialized);
            compressionSW.Stop();
            long compressionTime = compressionSW.ElapsedMilliseconds;

            Stopwatch rsVisitConvertSW = Stopwatch.StartNew();
            RsVisit rsVisit = ConvertGalterenVisitToRsVisit();
            rsVisitConvertSW.Stop();
            long rsVisitConvTime = rsVisitConvertSW.ElapsedMilliseconds;

            Stopwatch rsVisitSerializeSW = Stopwatch.StartNew();
            string rsVisitSerialized = Utility.JSONUtil.Serialize(rsVisit);
            rsVisitSerializeSW.Stop();
            long rsVisitSerializeTime = rsVisitSerializeSW.ElapsedMilliseconds;

            Stopwatch rsVisitCompressionSW = Stopwatch.StartNew();
            byte[] rsVisitCompressed = Compression.Compress(rsVisitSerialized);
            rsVisitCompressionSW.Stop();
            long rsVisitCompressionTime = rsVisitCompressionSW.ElapsedMilliseconds;

            string visitOut = $"Serialized size: {serialized.Length}, compressed size: {compressed.Length}\nSerialization time (ms): {serializeTime}, compression time: {compressionTime}";
            string rsVisitOut = $"Time to convert Visit to RsVisit: {rsVisitConvTime}";
            string rsVisitSerializeOut = $"RsVisit (includes Signature Data) serialized size: {rsVisitSerialized.Length}, compressed size: {rsVisitCompressed.Length}\nSerialization time (ms): {rsVisitSerializeTime}, compression time: {rsVisitCompressionTime}";

            return $"{visitOut}\n{rsVisitOut}\n{rsVisitSerializeOut}";
        }

        /// <summary>
        /// Builds a multi-line dump of the visit; the signature lines read stored data through
        /// PointsForSignature and SignatureBytes, and the derived lines evaluate VitalsRequired,
        /// IsComplete and AllTasksNotDone.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("VisitPrimekey: {0}\n", VisitPrimekey.ToString());
            sb.AppendFormat("Date: {0}\n", Date);
            sb.AppendFormat("FromTime: {0}\n", FromTime);
            sb.AppendFormat("ToTime: {0}\n", ToTime);
            sb.AppendFormat("Options: {0}\n", DictToString<string, object>(Options));
            sb.AppendFormat("VitalsRequired: {0}\n", VitalsRequired);
            sb.AppendFormat("ClientName: {0}\n", ClientName);
            sb.AppendFormat("OffCode: {0}\n", OffCode);
            sb.AppendFormat("EmpNo: {0}\n", EmpNo);
            sb.AppendFormat("ClientNo: {0}\n", ClientNo);
            sb.AppendFormat("AdmitNo: {0}\n", AdmitNo);
            sb.AppendFormat("ClientAddress: {0}\n", ClientAddress);
            sb.AppendFormat("ClientPhone1: {0}\n", ClientPhone1);
            sb.AppendFormat("ClientComment: {0}\n", ClientComment);
            sb.AppendFormat("Guid: {0}\n", Guid);
            sb.AppendFormat("IsComplete: {0}\n", IsComplete);
            sb.AppendFormat("AllTasksNotDone: {0}\n", AllTasksNotDone);
            sb.AppendFormat("Arrival: {0}\n", Arrival);
            sb.AppendFormat("Departure: {0}\n", Departure);
            sb.AppendFormat("Vitals: {0}\n", Vitals);
            sb.AppendFormat("LateDepartFlag: {0}\n", LateDepartFlag);
            sb.AppendFormat("ArrivalTime: {0}\n", ArrivalTime);
            sb.AppendFormat("DepartureTime: {0}\n", DepartureTime);
            sb.AppendFormat("ArriveLat: {0}\n", ArriveLat);
            sb.AppendFormat("ArriveLon: {0}\n", ArriveLon);
            sb.AppendFormat("DepartLat: {0}\n", DepartLat);
            sb.AppendFormat("DepartLon: {0}\n", DepartLon);
            sb.AppendFormat("Comment: {0}\n", Comment);
            sb.AppendFormat("CarePlanComment: {0}\n", CarePlanComment);
            sb.AppendFormat("IsSkilled: {0}\n", IsSkilled);
            sb.AppendFormat("PayerName: {0}\n", PayerName);
            sb.AppendFormat("PatientMustAgreeForEvv: {0}\n", PatientMustAgreeForEvv);
            sb.AppendFormat("PatientAgreesWithService: {0}, {1}\n", PatientAgreesWithService, PatientAgreesWithServiceReason);
            sb.AppendFormat("PatientAgreesWithTimeOfService: {0}, {1}\n", PatientAgreesWithTimeOfService, PatientAgreesWithTimeOfServiceReason);
            sb.AppendFormat("PatientIsWillingAndAbleToProvideSignature: {0}, {1}\n", PatientIsWillingAndAbleToProvideSignature, PatientIsWillingAndAbleToProvideSignatureReason);
            sb.AppendFormat("PointsForSignature: {0}\n", "Point[" + PointsForSignature.Length + "]");
            sb.AppendFormat("SignatureBytes: {0}\n", "byte[" + SignatureBytes.Length + "]");
            // Each task is rendered through its own ToString and joined with commas.
            sb.AppendFormat("Tasks: {0}\n", string.Join(",", Tasks));

            return sb.ToString();
        }

        /// <summary>
        /// Returns null for a null dictionary, which AppendFormat prints as an empty value in
        /// ToString.
        /// </summary>
        private string DictToString<T, V>(IEnumerable<KeyValuePair<T, V>> items, string format = null)
        {
            if (items == null)
                return null;

            // The default format renders pairs as key='value' followed by a space, e.g. "a='1'
            // b='2' ".
            format = string.IsNullOrEmpty(format) ? "{0}='{1}' " : format;
            StringBuilder sb = new StringBuilder();
            foreach (var kv in items)
                sb.AppendFormat(format, kv.Key, kv.Value);

            return sb.ToString();
        }
        #endregion Visit Methods

        #region Calendar
        /// <summary> id to be used as notification id </summary>
        [JsonIgnore]
        public int NotifyIdentifier => (Date + FromTime + ClientNo).GetHashCode();

        #endregion

        #region Create Document
        /// <summary>
        /// Falls back to the raw phone value when FormatPhone returns null.
        /// </summary>
        [JsonIgnore]
        public string FormattedPhone => StringHelpers.FormatPhone(ClientPhone1) ?? ClientPhone1;

        [JsonIgnore]
        public string SimpleDate
        {
            get
            {
                // A blank Date gives an empty string; a date the current culture can parse is
                // shown as abbreviated weekday, abbreviated month and day without a leading zero;
                // anything else is returned unchanged.
                if (string.IsNullOrWhiteSpace(Date)) return "";
                else if (DateTime.TryParse(Date, out DateTime dt)) return dt.ToString("ddd MMM d");
                else return Date;
            }
        }

        public string FromDateAndTimeString()
        {
            // Joins the raw Date with the normalized FromTime, separated by a space.
            return Date + " " + TimeHelpers.TrimAndAddColon(FromTime);
        }

        [JsonIgnore]
        public string FromToTime
        {
            get
            {
                // Chooses among four outputs: both times blank gives "", only From gives "Starts
                // at: ...", only To gives "Ends at: ...", and both give "From to To", each time
                // formatted by VisitTime.
                if (string.IsNullOrWhiteSpace(ToTime))
                {
                    if (string.IsNullOrWhiteSpace(FromTime))
                        return "";
                    else
                        return "Starts at: " + VisitTime(FromTime);
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(FromTime))
                        return "Ends at: " + VisitTime(ToTime);
                    else
                        return VisitTime(FromTime) + " to " + VisitTime(ToTime);
                }
            }
        }

        /// <summary>
        /// Cache for GetDateTimes; once dtParsed is set, later changes to Date, FromTime or ToTime
        /// are not reflected in the returned values.
        /// </summary>
        DateTime fromDT, toDT;
        bool dtParsed = false;
        /// <summary>
        /// True if visit is for future from given time, or from now (DateTime.Now)
        /// </summary>
        /// <param name="lastRefresh">Time to check visit for</param>
        /// <param name="orPastSeconds">Orginal check will override this parameter</param>
        public bool IsForFuture(string lastRefresh, double orPastSeconds = 0)
        {
            // Uses the cached From time, which is DateTime.MinValue when the date or time did not
            // parse.
            GetFromDT(out DateTime fromTime);

            // lastRefresh must match "MM/dd/yyyy hh:mm:ss tt" exactly or ParseExact throws; the
            // result is true when it is earlier than From plus orPastSeconds, e.g. From 10:00 with
            // 300 seconds is true for any refresh before 10:05.
            return DateTime.ParseExact(lastRefresh, "MM/dd/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture)
                .CompareTo(fromTime.AddSeconds(orPastSeconds)) < 0;
        }

        /// <returns> the From time in this visit, DateTime.MinValue if error </returns>
        public void GetFromDT(out DateTime outFrom) => GetDateTimes(out outFrom, out DateTime _);

        /// <returns> the To time in this visit, DateTime.MinValue if error </returns>
        public void GetToDT(out DateTime outTo) => GetDateTimes(out DateTime _, out outTo);

        /// <summary>
        /// Parses Date with FromTime and with ToTime on the first call only, then returns the
        /// cached pair; a part that fails to parse comes back as DateTime.MinValue.
        /// </summary>
        public void GetDateTimes(out DateTime outFrom, out DateTime outTo)
        {
            if (!dtParsed)
            {
                // The non-short-circuit & makes both TryParse calls run, so toDT is always
                // assigned even when the From parse fails; the && then adjusts only when both
                // parsed.
                if (DateTime.TryParse(Date + " " + TimeHelpers.TrimAndAddColon(FromTime), out fromDT)
                    &
                    DateTime.TryParse(Date + " " + TimeHelpers.TrimAndAddColon(ToTime), out toDT)
                    &&
                    toDT < fromDT)
                {
                    // A To time earlier than From is taken as the next day, e.g. 22:00 to 02:00
                    // becomes 02:00 on the following date, four hours after From.
                    toDT = toDT.AddDays(1);
                }

                // Set even when parsing failed, so a failed parse is not retried on later calls.
                dtParsed = true;
            }

            outFrom = fromDT;
            outTo = toDT;
        }

        /// <summary>
        /// Marks every unfinished task as left not done, which makes IsComplete true for a visit
        /// with tasks; reasons are not filled in, so those tasks then show up in
        /// NotDoneTasksWithoutReasons.
        /// </summary>
        public void AutoCarePlanComplete()
        {
            foreach (var item in Tasks)
                if (item.IsDone == false)
                    item.LeftNotDone = true;
        }

        public static string VisitTime(string visitTime)
        {
            // An empty string returns early; any other value is normalized by TrimAndAddColon and
            // parsed with DateTime.Parse, which throws when it can't read the result, and is then
            // shown as a short time in the current culture.
            if (visitTime.Equals("")) return "";
            visitTime = TimeHelpers.TrimAndAddColon(visitTime);
            return DateTime.Parse(visitTime).ToShortTimeString();
        }

        public string NameAndTime()
        {
            TimeSpan duration = this.Departure - this.Arrival;
            // Whole minutes are truncated and then 1 is added, e.g. a stay of 29 minutes 30
            // seconds reports 30 minutes, and identical arrival and departure report 1.
            int minutes = (int)duration.TotalMinutes + 1;

            return string.Format("Name: {0}\nDuration: {1} minutes", this.ClientName, minutes);
        }

        public string Name()
        {
            return "Name: " + this.ClientName;
        }

        public void UpdateSignature(Point[] Points, byte[] signatureBytes)
        {
            // Writes both stores through their setters, so null or empty arguments delete the
            // saved points and image for this Guid.
            PointsForSignature = Points;
            SignatureBytes = signatureBytes;
        }

        /// <summary>
        /// Used for Testing
        /// </summary>
        /// <param name="v">Visit to compare to.</param>
        public bool Equals(Visit v)
        {
            // Compares only the schedule, client, time, location, comment and flag fields listed
            // below; tasks (except through IsComplete), address, options, vitals and signature
            // data are ignored. As an overload taking Visit it does not override object.Equals, so
            // collections still compare by reference.
            if (v == null) return false;
            if (v.AdmitNo != this.AdmitNo) return false;
            if (v.Arrival != this.Arrival) return false;
            if (v.ArrivalTime != this.ArrivalTime) return false;
            if (v.ArriveLat != this.ArriveLat) return false;
            if (v.ArriveLon != this.ArriveLon) return false;
            if (v.ClientComment != this.ClientComment) return false;
            if (v.ClientName != this.ClientName) return false;
            if (v.ClientNo != this.ClientNo) return false;
            if (v.ClientPhone1 != this.ClientPhone1) return false;
            if (v.Comment != this.Comment) return false;
            if (v.Date != this.Date) return false;
            if (v.DepartLat != this.DepartLat) return false;
            if (v.DepartLon != this.DepartLon) return false;
            if (v.Departure != this.Departure) return false;
            if (v.DepartureTime != this.DepartureTime) return false;
            if (v.EmpNo != this.EmpNo) return false;
            if (v.FromTime != this.FromTime) return false;
            if (v.Guid != this.Guid) return false;
            if (v.IsComplete != this.IsComplete) return false;
            if (v.LateDepartFlag != this.LateDepartFlag) return false;
            if (v.OffCode != this.OffCode) return false;
            if (v.ToTime != this.ToTime) return false;
            if (v.CarePlanComment != this.CarePlanComment) return false;
            if (v.IsSkilled != this.IsSkilled) return false;

            return true;
        }
        #endregion Create Document

        #region AppStart.cs methods
        public static Visit ConvertRsVisitToGalterenVisit(RsVisit rsVisit)
        {
            // The initializer runs after the constructor, so ClientAddress is replaced by one
            // built from the record; all three patient-agreement flags start as true, Comment
            // starts empty, and rsVisit.AideCareplan must be non-null because ConvertAll is called
            // on it.
            return new Visit
            {
                VisitPrimekey = rsVisit.VisitPrimekey,
                Date = rsVisit.CareDate,
                FromTime = rsVisit.FromTime,
                ToTime = rsVisit.ToTime,
                ClientName = rsVisit.ClientName,
                OffCode = rsVisit.OffCode,
                ClientNo = rsVisit.ClientNo,
                EmpNo = rsVisit.EmpNo,
                AdmitNo = rsVisit.AdmitNo,
                ClientPhone1 = rsVisit.ClientPhone1,
                ClientAddress = new Address
                {
                    Addr1 = rsVisit.ClientAddress1,
                    Addr2 = rsVisit.ClientAddress2,
                    City = rsVisit.ClientCity,
                    State = rsVisit.ClientState,
                    Zip = rsVisit.ClientZip,
                    Lat = rsVisit.Lat,
                    Lon = rsVisit.Lon,
                },
                ClientComment = rsVisit.Comment,
                Comment = "",
                Options = rsVisit.Options,
                CarePlanComment = rsVisit.OfficeComment,
                IsSkilled = rsVisit.IsSkilled,
                PayerName = rsVisit.PayerName,
                PatientMustAgreeForEvv = rsVisit.PatientMustAgreeForEvv,
                PatientAgreesWithService = true,
                PatientAgreesWithTimeOfService = true,
                PatientIsWillingAndAbleToProvideSignature = true,
                Tasks = rsVisit.AideCareplan.ConvertAll(rsTask => new GalterenTask( rsTask.TaskDescription, rsTask.Name, rsTask.Code, "", rsTask.ReasonNotDone))
            };
        }

        public static Visit ConvertRsPatientToGalterenVisit(RsPatient rsPatient)
        {
            // Builds a visit for a patient with no schedule: Date and both times are empty, so
            // FromToTime returns "" and GetDateTimes returns DateTime.MinValue values, while
            // VisitPrimekey and PayerName are not assigned.
            return new Visit
            {
                Date = "",
                FromTime = "",
                ToTime = "",
                ClientName = rsPatient.ClientName,
                OffCode = rsPatient.OffCode,
                ClientNo = rsPatient.ClientNo,
                EmpNo = "",
                AdmitNo = rsPatient.AdmitNo,
                ClientPhone1 = rsPatient.ClientPhone1,
                ClientAddress = new Address
                {
                    Addr1 = rsPatient.ClientAddress1,
                    Addr2 = rsPatient.ClientAddress2,
                    City = rsPatient.ClientCity,
                    State = rsPatient.ClientState,
                    Zip = rsPatient.ClientZip,
                    Lat = rsPatient.Lat,
                    Lon = rsPatient.Lon,
                },
                ClientComment = "",
                Comment = "",
                CarePlanComment = rsPatient.OfficeComment,
                IsSkilled = false,
                PatientMustAgreeForEvv = rsPatient.PatientMustAgreeForEvv,
                PatientAgreesWithService = true,
                PatientAgreesWithTimeOfService = true,
                PatientIsWillingAndAbleToProvideSignature = true,
                Tasks = rsPatient.AideCareplan.ConvertAll(task => new GalterenTask(task.TaskDescription, task.Name, task.Code, "", task.ReasonNotDone)),
                Options = rsPatient.Options,
            };
        }
        #endregion AppStart.cs methods

        #region DispositionPage.cs

        public static List<RsVisit> ConvertGalterenVisitsToRsVisits(List<Visit> visits)
        {
            // Converts each visit in list order through ConvertGalterenVisitToRsVisit.
            return visits.ConvertAll(galterenVisit => galterenVisit.ConvertGalterenVisitToRsVisit());
        }

        public RsVisit ConvertGalterenVisitToRsVisit()
        {
            // Not the inverse of ConvertRsVisitToGalterenVisit: this visit's Comment goes into
            // RsVisit.Comment, which that method reads into ClientComment, and Options,
            // VisitPrimekey, PayerName, IsSkilled and task reasons are not copied back.
            return new RsVisit
            {
                OffCode = this.OffCode,
                EmpNo = this.EmpNo,
                ClientNo = this.ClientNo,
                AdmitNo = this.AdmitNo,
                Comment = this.Comment,
                ClientName = this.ClientName,
                ClientPhone1 = this.ClientPhone1,
                FromTime = this.FromTime,
                ToTime = this.ToTime,
                CareDate = this.Date,
                ClientAddress1 = this.ClientAddress.Addr1,
                ClientAddress2 = this.ClientAddress.Addr2,
                ClientCity = this.ClientAddress.City,
                ClientState = this.ClientAddress.State,
                ClientZip = this.ClientAddress.Zip,
                Lat = this.ClientAddress.Lat,
                Lon = this.ClientAddress.Lon,
                AideCareplan = this.Tasks.ConvertAll(pTask => new CarePlanTask { Name = pTask.Hands, Code = pTask.Code, TaskDescription = pTask.Description }),
            };
        }

        public static List<RsVisitCompleted> ConvertGalterenVisitsToRsVisitCompleteds(List<Visit> visits)
        {
            return visits.ConvertAll(v => v.ConvertGalterenVisitToRsVisitCompleted());
        }

        public RsVisitCompleted ConvertGalterenVisitToRsVisitCompleted()
        {
            // Reads SignatureBytes and VoiceSignatureBytes from storage here, so Guid must be the
            // one used when they were saved; booleans are sent as "1" or "0".
            var v = new RsVisitCompleted
            {
                Guid = this.Guid,
                OffCode = this.OffCode,
                EmpNo = this.EmpNo,
                ClientNo = this.ClientNo,
                AdmitNo = this.AdmitNo,
                FromDateTime = this.ArrivalTime,
                ToDateTime = this.DepartureTime,
                ArriveLat = this.ArriveLat,
                ArriveLon = this.ArriveLon,
                DepartLat = this.DepartLat,
                DepartLon = this.DepartLon,
                SignatureBytes = this.SignatureBytes,
                VoiceSignatureBytes = this.VoiceSignatureBytes,
                LateDepartFlag = this.LateDepartFlag,
                Comment = this.Comment,
                Vitals = this.Vitals,
                VisitPrimekey = this.VisitPrimekey,
                PatientIsWillingAndAbleToProvideSignature = this.PatientIsWillingAndAbleToProvideSignature ? "1" : "0",
                PatientIsWillingAndAbleToProvideSignatureReason = this.PatientIsWillingAndAbleToProvideSignatureReason,
            };
            // The two agreement answers and their reasons are set only when the patient must agree
            // for EVV; otherwise those fields are left unset here.
            if (this.PatientMustAgreeForEvv)
            {
                v.PatientAgreesWithService = this.PatientAgreesWithService ? "1" : "0";
                v.PatientAgreesWithServiceReason = this.PatientAgreesWithServiceReason;
                v.PatientAgreesWithTimeOfService = this.PatientAgreesWithTimeOfService ? "1" : "0";
                v.PatientAgreesWithTimeOfServiceReason = this.PatientAgreesWithTimeOfServiceReason;
            }
            // Each task's response is "1" when done and "0" otherwise, so left-not-done and
            // untouched tasks both send "0", told apart only by ReasonNotDone.
            v.CompletedCareplan = this.Tasks.ConvertAll(pTask => new CarePlanTaskCompleted { Name = pTask.Hands, Code = pTask.Code, TaskDescription = pTask.Description, Resp = pTask.IsDone ? "1" : "0", ReasonNotDone = pTask.ReasonNotDone });

            return v;
        }

        /// <summary>
        /// Used for repeating text of reasons for not completing a task on this visit
        /// </summary>
        /// <returns> Task description and reason for task not completed in QuestionAnswer objects </returns>
        public List<QuestionAnswer> GetReasons(ReasonType reasonType)
        {
            // Entries are added with the patient-agreement reasons first, then task reasons in
            // task order; blank or whitespace-only reasons are skipped in both groups.
            var outList = new List<QuestionAnswer>();

            if (reasonType == ReasonType.All || reasonType == ReasonType.EvvItems)
            {
                if (!string.IsNullOrWhiteSpace(this.PatientAgreesWithServiceReason))
                    outList.Add(new QuestionAnswer("Patient agrees with service provided", this.PatientAgreesWithServiceReason));
                if (!string.IsNullOrWhiteSpace(this.PatientAgreesWithTimeOfServiceReason))
                    outList.Add(new QuestionAnswer("Patient agrees with time of service", this.PatientAgreesWithTimeOfServiceReason));
                if (!string.IsNullOrWhiteSpace(this.PatientIsWillingAndAbleToProvideSignatureReason))
                    outList.Add(new QuestionAnswer("Patient is willing and able to provide signature", this.PatientIsWillingAndAbleToProvideSignatureReason));
            }

            if (reasonType == ReasonType.All || reasonType == ReasonType.Tasks)
            {
                // Any task with a non-blank reason is included, whether it is marked done or left
                // not done.
                foreach (var task in this.Tasks)
                    if (!string.IsNullOrWhiteSpace(task.ReasonNotDone))
                        outList.Add(new QuestionAnswer(task.Description, task.ReasonNotDone));
            }

            return outList;
        }
        #endregion DispositionPage.cs
    }
}
