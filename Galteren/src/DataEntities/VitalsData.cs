/*
 * Holds one set of vital-sign readings, each with a not-measured flag, so a record can be
 * compared, hashed and stored as compact JSON. Each property has a Json.NET default that matches
 * its initial value, so serialization leaves out untouched fields. WasCompleted decides whether
 * anything was entered by comparing the record with one deserialized from an empty JSON object.
 * Equals and GetHashCode read the same seventeen properties, so equal records hash alike.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;

namespace Galteren.DataEntities
{
    [System.Serializable]

    public class VitalsData
    {
        /// <summary>
        /// These are bounds for each reading, with temperature in degrees as a double and the rest
        /// as whole numbers. This class stores values without checking them against these limits.
        /// </summary>
        public const double MAX_TEMPERATURE = 106.9;
        public const double MIN_TEMPERATURE = 96.1;
        public const int MAX_PULSE_RATE = 200;
        public const int MIN_PULSE_RATE = 10;
        public const int MAX_RESPIRATION_RATE = 100;
        public const int MIN_RESPIRATION_RATE = 10;
        public const int MAX_BP_SYSTOLIC = 220;
        public const int MIN_BP_SYSTOLIC = 60;
        public const int MAX_BP_DIASTOLIC = 150;
        public const int MIN_BP_DIASTOLIC = 30;
        public const int MAX_WEIGHT_POUNDS = 900;
        public const int MIN_WEIGHT_POUNDS = 5;

        // For the Picker.
        public static readonly List<string> TempLocations = new List<string> { "", "Axillary", "PO", "Rectal", "Temporal", "Tympanic" };
        /// <summary>
        /// Every picker list starts with an empty entry, which equals the empty-string default of
        /// the matching property. Leaving a picker on its first entry therefore keeps that property
        /// at its default and out of the JSON.
        /// </summary>
        public static readonly List<string> PulseLocations = new List<string> { "", "Apical", "Radial" };
        public static readonly List<string> RespirationDifficulties = new List<string> { "", "Labored", "Unlabored" };
        public static readonly List<string> BloodPressurePositions = new List<string> { "", "Sitting", "Lying", "Standing" };
        public static readonly List<string> BloodPressureSides = new List<string> { "", "Left", "Right" };

        /*
         * Empty Constructor: needed for JSON serialization
         * This represents a default, empty vitals data, not set to anything but the default value
         */
        public VitalsData() { }

        /// <summary>
        /// This constructor takes plain int and double readings, so every numeric property of a
        /// record built here is non-null. Even all-zero readings differ from the null defaults and
        /// make WasCompleted true.
        /// </summary>
        public VitalsData(bool bloodPressureNotMeasured, int bloodPressureDiastolic, int bloodPressureSystolic, 
            string bloodPressurePosition, string bloodPressureSide, bool pulseNotMeasured, string pulseLocation, int pulseRate, 
            bool respirationNotMeasured, string respirationDifficulty, int respirationRate, bool tempNotMeasured, 
            string tempLocation, double temperatureDegrees, bool weightNotMeasured, int weightPounds, string commentText)
        {
            BloodPressureNotMeasured = bloodPressureNotMeasured;
            BloodPressureDiastolic = bloodPressureDiastolic;
            BloodPressureSystolic = bloodPressureSystolic;
            BloodPressurePosition = bloodPressurePosition;
            BloodPressureSide = bloodPressureSide;

            PulseNotMeasured = pulseNotMeasured;
            PulseLocation = pulseLocation;
            PulseRate = pulseRate;

            RespirationNotMeasured = respirationNotMeasured;
            RespirationDifficulty = respirationDifficulty;
            RespirationRate = respirationRate;

            TempNotMeasured = tempNotMeasured;
            TempLocation = tempLocation;
            TempDegrees = temperatureDegrees;

            WeightNotMeasured = weightNotMeasured;
            WeightPounds = weightPounds;

            CommentText = commentText;
        }

        // Equals(object) is already defined by Object class, so we need to "OVERRIDE" it, not just define it.
        public override bool Equals(object obj)
        {
            // Anything that is not a VitalsData, including null, is unequal; the pattern also
            // provides the typed vd for the field checks.
            if (!(obj is VitalsData vd))
            {
                return false;
            }
            else
            {
                // Nullable readings are equal only when both are null or both hold the same value,
                // so a null PulseRate differs from 0. string.Equals treats two nulls as equal but
                // null and the empty string as different.
                if (BloodPressureNotMeasured == vd.BloodPressureNotMeasured
                    && BloodPressureDiastolic == vd.BloodPressureDiastolic
                    && BloodPressureSystolic == vd.BloodPressureSystolic
                    && string.Equals(BloodPressurePosition, vd.BloodPressurePosition)
                    && string.Equals(BloodPressureSide, vd.BloodPressureSide)

                    && PulseNotMeasured == vd.PulseNotMeasured
                    && string.Equals(PulseLocation, vd.PulseLocation)
                    && PulseRate == vd.PulseRate

                    && RespirationNotMeasured == vd.RespirationNotMeasured
                    && string.Equals(RespirationDifficulty, vd.RespirationDifficulty)
                    && RespirationRate == vd.RespirationRate

                    && TempNotMeasured == vd.TempNotMeasured
                    && string.Equals(TempLocation, vd.TempLocation)
                    && TempDegrees.Equals(vd.TempDegrees)

                    && WeightNotMeasured == vd.WeightNotMeasured
                    && WeightPounds == vd.WeightPounds

                    && string.Equals(CommentText, vd.CommentText))
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// XORs the hash of every property that Equals compares, so records that Equals calls equal
        /// get the same hash. A null reading hashes to 0, and null strings also hash to 0 through
        /// StringHashNullZero.
        /// </summary>
        public override int GetHashCode()
        {
            // GetHashCode is already defined by Object class, so "overriden"
            // NOTE: Object.Equals(object) vs GetHashCode () <- there's a relationship here
            return BloodPressureNotMeasured.GetHashCode()
                ^ BloodPressureDiastolic.GetHashCode()
                ^ BloodPressureSystolic.GetHashCode()
                ^ StringHashNullZero(BloodPressurePosition)
                ^ StringHashNullZero(BloodPressureSide)

                ^ PulseNotMeasured.GetHashCode()
                ^ StringHashNullZero(PulseLocation)
                ^ PulseRate.GetHashCode()

                ^ RespirationNotMeasured.GetHashCode()
                ^ StringHashNullZero(RespirationDifficulty)
                ^ RespirationRate.GetHashCode()

                ^ TempNotMeasured.GetHashCode()
                ^ StringHashNullZero(TempLocation)
                ^ TempDegrees.GetHashCode()

                ^ WeightNotMeasured.GetHashCode()
                ^ WeightPounds.GetHashCode()

                ^ StringHashNullZero(CommentText);
        }

        // null always returns a value of zero.
        private int StringHashNullZero(string s)
        {
            // Returning 0 keeps this hash consistent with string.Equals, which treats two null
            // strings as equal.
            if (s == null) { return 0; }
            return s.GetHashCode();
        }

        /// <summary>
        /// Deserializing an empty JSON object runs only the parameterless constructor and the
        /// property initializers. The result has false flags, null readings and empty strings. A
        /// fresh reference record is built on each call.
        /// </summary>
        private static VitalsData GetDefault() { return JsonConvert.DeserializeObject<VitalsData>("{ }"); }
        /// <summary>
        /// True once any property differs from that default. For example, a record whose only
        /// change is PulseNotMeasured = true counts as completed, and so does one with only
        /// PulseRate 72.
        /// </summary>
        [JsonIgnore] public bool WasCompleted => !Equals(GetDefault());

        /* 
         * Blood Pressure or BP
         * the DefaultValue attribute tells Json what's the base value, so we don't serialize it and keep our data smaller
         */
        [DefaultValue(false)] [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]       public bool BloodPressureNotMeasured { get; set; }
        /// <summary>
        /// Readings are nullable so that an untouched value (null) stays distinct from an entered
        /// 0. With DefaultValueHandling.Ignore, a null reading is left out of the JSON.
        /// </summary>
        [DefaultValue(null)] [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]         public int? BloodPressureDiastolic { get; set; }
        [DefaultValue(null)] [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]         public int? BloodPressureSystolic { get; set; }
        /// <summary>
        /// String defaults are empty rather than null, matching DefaultValue(""). An empty value is
        /// omitted when serializing and comes back as empty when its key is absent. For example, a
        /// record with only PulseRate 72 set serializes to {"PulseRate":72}.
        /// </summary>
        [DefaultValue("")]  [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]          public string BloodPressurePosition { get; set; } = ""; 
        [DefaultValue("")]  [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]          public string BloodPressureSide { get; set; } = "";

        [DefaultValue(false)] [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]        public bool PulseNotMeasured { get; set; }
        [DefaultValue(null)] [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]          public int? PulseRate { get; set; }
        [DefaultValue("")] [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]            public string PulseLocation { get; set; } = "";

        [DefaultValue(false)] [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]        public bool RespirationNotMeasured { get; set; }
        [DefaultValue(null)] [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]          public int? RespirationRate { get; set; }
        [DefaultValue("")] [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]            public string RespirationDifficulty { get; set; } = "";

        [DefaultValue(false)] [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]       public bool TempNotMeasured { get; set; }
        /// <summary>
        /// Equals compares temperature through Nullable&lt;double&gt;.Equals, under which two NaN
        /// values count as equal.
        /// </summary>
        [DefaultValue(null)] [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]         public double? TempDegrees { get; set; }
        [DefaultValue("")] [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]            public string TempLocation { get; set; } = "";

        [DefaultValue(false)] [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]       public bool WeightNotMeasured { get; set; }
        [DefaultValue(null)] [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]         public int? WeightPounds { get; set; }

        /// <summary>
        /// The comment shares the empty-string default, so a blank comment neither changes
        /// WasCompleted nor appears in the JSON.
        /// </summary>
        [DefaultValue("")] [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]            public string CommentText { get; set; } = "";
    }
}
