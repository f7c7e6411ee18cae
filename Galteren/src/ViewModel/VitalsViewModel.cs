/*
 * Binds the vitals form to the current visit's Vitals object. Each property reads from and writes
 * to it directly, turning entry text into nullable numbers and picker indexes into trimmed list
 * entries. Every setter that changes a value saves the incomplete visit and raises
 * PropertyChanged. Handlers attached in the page constructor turn those events into each section's
 * Color notification. A section shows red until it is filled in or marked not measured. Unfocused
 * handlers clamp typed numbers into the VitalsData ranges, and each NotMeasured flag clears its
 * section through the same setters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Essentials;
using Xamarin.Forms;

using Galteren.DataEntities;
using Galteren.Model;
using Galteren.Utility;
using Galteren.DependencyFacades;

namespace Galteren.ViewModel
{
    public class VitalsViewModel : ViewModelBase<VitalsPage>
    {
        /// <summary>
        /// The visit whose Vitals every property reads and writes; only the constructors assign it.
        /// </summary>
        Visit currentVisit;

        /// <summary>
        /// Picker positions, kept here because Vitals stores only the chosen text. A value of -1
        /// means nothing is selected and maps to null in Vitals.
        /// </summary>
        int tempLocationsIndex;
        int pulseLocationsIndex;
        int respirationDifficultiesIndex;
        int bloodPressurePositionsIndex;
        int bloodPressureSidesIndex;

        /// <summary>
        /// Clamps typed text into [min, max] and returns it as text, or null when it is null or not
        /// an integer. With a range of 30 to 200, "250" becomes "200", "12" becomes "30" and "abc"
        /// becomes null, which the caller's setter turns into a cleared value.
        /// </summary>
        private static string ConstrainInt(string value, int min, int max)
        {
            if (value == null) { return null; }
            int intVal;
            if (!int.TryParse(value, out intVal)) { return null; }

            return Math.Max(Math.Min(intVal, max), min).ToString();
        }

        /// <summary>
        /// Same rule for decimals. The clamped number is formatted with the current culture's
        /// ToString and parsed again by the TempDegrees setter.
        /// </summary>
        private static string ConstrainDouble(string value, double min, double max)
        {
            if (value == null) { return null; }
            double doubleVal;
            if (!double.TryParse(value, out doubleVal)) { return null; }

            return Math.Max(Math.Min(doubleVal, max), min).ToString();
        }

        #region Temperature

        public bool TempNotMeasured
        {
            get { return currentVisit.Vitals.TempNotMeasured; }
            set
            {
                // The setter does nothing when the flag is unchanged, so there is no save and no
                // event.
                if (TempNotMeasured != value)
                {
                    currentVisit.Vitals.TempNotMeasured = value;
                    // This reads the new value, so only switching the flag on clears the section.
                    // Clearing goes through the setters, which save and raise their own events.
                    // Index 0 selects the first list entry rather than -1, and that entry is
                    // stored only if the index was not already 0.
                    if (TempNotMeasured)
                    {
                        TempDegrees = null;
                        TempLocationsIndex = 0;
                    }

									// Intentionally NOT in block above so that OnPropertyChanged after set to null
									GalterenApplication.SaveIncompleteVisit();
									OnPropertyChanged("TempNotMeasured");
                }
            }
        }

        public Color TempColor
        {
            get
            {
                // Since && binds before ||, the result is (location set AND degrees set) OR not
                // measured, which gives Default. Anything else gives Red.
                return !String.IsNullOrEmpty(currentVisit.Vitals.TempLocation) &&
                        !String.IsNullOrEmpty(TempDegrees) ||
                        TempNotMeasured ?
                    Color.Default : Color.Red;
            }
        }

        internal void TempDegreesUnfocused(object sender, EventArgs e)
        {
            TempDegrees = ConstrainDouble(TempDegrees, VitalsData.MIN_TEMPERATURE, VitalsData.MAX_TEMPERATURE);
        }

        /// <summary>
        /// Holds the text as the user typed it, so "98.60" stays "98.60" while Vitals holds 98.6.
        /// The other number fields re-format from the stored number instead.
        /// </summary>
        string tempDegrees = "";
        public string TempDegrees
        {
            get
            {
                // Shows "" whenever Vitals has no temperature, whatever text is left in
                // tempDegrees.
                return (currentVisit.Vitals.TempDegrees == null) ? "" : tempDegrees;
            }
            set
            {
                if (TempDegrees != value)
                {
                    double tempDegreeVal;
                    // Empty or unparsable text clears both the model and the kept text. For
                    // example, "abc" stores null.
                    if (String.IsNullOrWhiteSpace(value) || (!double.TryParse(value, out tempDegreeVal)))
                    {
                        currentVisit.Vitals.TempDegrees = null;
                        tempDegrees = "";
                    }
                    else
                    {
                        currentVisit.Vitals.TempDegrees = tempDegreeVal;
                        this.tempDegrees = value;
                    }
                    GalterenApplication.SaveIncompleteVisit();
                    OnPropertyChanged("TempDegrees");
                }
            }
        }

        public IList<string> TempLocations
        {
            // Returns a new modified copy on every read; see SpaceToFirst.
            get { return SpaceToFirst(VitalsData.TempLocations); }
        }

        public int TempLocationsIndex
        {
            get { return tempLocationsIndex; }
            set
            {
                if (TempLocationsIndex != value)
                {
                    tempLocationsIndex = value;
                    // Trim removes the space that SpaceToFirst added to the first entry, so Vitals
                    // gets the plain entry text. An index past the end of the list throws.
                    currentVisit.Vitals.TempLocation = (tempLocationsIndex == -1) ? null : TempLocations[tempLocationsIndex].Trim();
                    GalterenApplication.SaveIncompleteVisit();
                    OnPropertyChanged("TempLocationsIndex");
                }
            }
        }
        #endregion

        #region Pulse
        public bool PulseNotMeasured
        {
            get { return currentVisit.Vitals.PulseNotMeasured; }
            set
            {
                if (PulseNotMeasured != value)
                {
                    currentVisit.Vitals.PulseNotMeasured = value;
                    // Same pattern as TempNotMeasured: turning the flag on clears the rate and
                    // resets the location picker to its first entry.
                    if (PulseNotMeasured)
                    {
                        PulseRate = null;
                        PulseLocationsIndex = 0;
                    }

									// Intentionally NOT in block above so that OnPropertyChanged after set to null
									GalterenApplication.SaveIncompleteVisit();
									OnPropertyChanged("PulseNotMeasured");
                }
            }
        }

        public Color PulseColor
        {
            get
            {
                // Default when both the rate and the location are set, or when the pulse is marked
                // not measured.
                return !String.IsNullOrEmpty(PulseRate) &&
                        !String.IsNullOrEmpty(currentVisit.Vitals.PulseLocation) ||
                        PulseNotMeasured ?
                    Color.Default : Color.Red;
            }
        }

        internal void PulseRateUnfocused(object sender, EventArgs e)
        {
            // Runs when the pulse entry loses focus. Writing through PulseRate saves the clamped
            // value and raises the change, so the entry shows it.
            PulseRate = ConstrainInt(PulseRate, VitalsData.MIN_PULSE_RATE, VitalsData.MAX_PULSE_RATE);
        }

        public string PulseRate
        {
            get
            {
                // The text is rebuilt from the stored int, so a typed "072" reads back as "72".
                if (currentVisit.Vitals.PulseRate == null) { return ""; }
                return currentVisit.Vitals.PulseRate.Value.ToString();
            }
            set
            {
                if (PulseRate != value)
                {
                    int intVal;
                    if (String.IsNullOrWhiteSpace(value) || (!int.TryParse(value, out intVal)))
                    {
                        currentVisit.Vitals.PulseRate = null;
                    }
                    else
                    {
                        currentVisit.Vitals.PulseRate = intVal;
                    }
                    GalterenApplication.SaveIncompleteVisit();
                    OnPropertyChanged("PulseRate");
                }
            }
        }

        public IList<string> PulseLocations
        {
            get { return SpaceToFirst(VitalsData.PulseLocations); } 
        }

        public int PulseLocationsIndex
        {
            get { return pulseLocationsIndex; }
            set
            {
                if (pulseLocationsIndex != value)
                {
                    pulseLocationsIndex = value;
                    // Like the other pickers, -1 stores null, and any other index stores the
                    // trimmed entry.
                    currentVisit.Vitals.PulseLocation = (pulseLocationsIndex == -1) ? null : PulseLocations[pulseLocationsIndex].Trim();
                    GalterenApplication.SaveIncompleteVisit();
                    OnPropertyChanged("PulseLocationsIndex");
                }
            }
        }
        #endregion

        #region Respiration

        public bool RespirationNotMeasured
        {
            get { return currentVisit.Vitals.RespirationNotMeasured; }
            set
            {
                if (RespirationNotMeasured != value)
                {
                    currentVisit.Vitals.RespirationNotMeasured = value;
                    if (RespirationNotMeasured)
                    {
                        RespirationRate = null;
                        RespirationDifficultiesIndex = 0;
                    }

									// Intentionally NOT in block above so that OnPropertyChanged after set to null
									GalterenApplication.SaveIncompleteVisit();
									OnPropertyChanged("RespirationNotMeasured");
								}
            }
        }

        public Color RespirationColor
        {
            get
            {
                // Respiration also needs a difficulty picked, not just a rate, before it stops
                // showing red.
                return !String.IsNullOrEmpty(RespirationRate) &&
                        !String.IsNullOrEmpty(currentVisit.Vitals.RespirationDifficulty) ||
                        RespirationNotMeasured ? Color.Default : Color.Red;
            }
        }

        internal void RespirationRateUnfocused(object sender, EventArgs e)
        {
            // Clamps to the VitalsData respiration range; unparsable text clears the rate.
            RespirationRate = ConstrainInt(RespirationRate, VitalsData.MIN_RESPIRATION_RATE, VitalsData.MAX_RESPIRATION_RATE);
        }

        public string RespirationRate
        {
            get
            {
                if (currentVisit.Vitals.RespirationRate == null) { return ""; }
                return currentVisit.Vitals.RespirationRate.Value.ToString();
            }
            set
            {
                if (RespirationRate != value)
                {
                    int intVal;
                    if (String.IsNullOrWhiteSpace(value) || (!int.TryParse(value, out intVal)))
                    {
                        currentVisit.Vitals.RespirationRate = null;
                    }
                    else
                    {
                        currentVisit.Vitals.RespirationRate = intVal;
                    }
                    GalterenApplication.SaveIncompleteVisit();
                    OnPropertyChanged("RespirationRate");
                }
            }
        }

        public IList<string> RespirationDifficulties
        {
            get { return SpaceToFirst(VitalsData.RespirationDifficulties); }
        }

        public int RespirationDifficultiesIndex
        {
            get { return respirationDifficultiesIndex; }
            set
            {
                if (RespirationDifficultiesIndex != value)
                {
                    respirationDifficultiesIndex = value;
                    // Stores the trimmed difficulty text, or null for -1.
                    currentVisit.Vitals.RespirationDifficulty = (respirationDifficultiesIndex == -1) ? null : RespirationDifficulties[respirationDifficultiesIndex].Trim();
                    GalterenApplication.SaveIncompleteVisit();
                    OnPropertyChanged("RespirationDifficultiesIndex");
                }
            }
        }
        #endregion

        #region Blood Pressure

        public bool BloodPressureNotMeasured
        {
            get { return currentVisit.Vitals.BloodPressureNotMeasured; }
            set
            {
                if (BloodPressureNotMeasured != value)
                {
                    currentVisit.Vitals.BloodPressureNotMeasured = value;
                    if (BloodPressureNotMeasured)
                    {
                        // Blood pressure clears both readings and resets both pickers to their
                        // first entries.
                        BloodPressureSystolic = null;
                        BloodPressureDiastolic = null;
                        BloodPressurePositionsIndex = 0;
                        BloodPressureSidesIndex = 0;
                    }
                    
									// Intentionally NOT in block above so that OnPropertyChanged after set to null
									GalterenApplication.SaveIncompleteVisit();
									OnPropertyChanged("BloodPressureNotMeasured");
                }
            }
        }

        public Color BloodPressureColor
        {
            get
            {
                // All four parts are needed for Default: both readings, the position and the side.
                // Otherwise the section is Default only when marked not measured.
                return !String.IsNullOrEmpty(BloodPressureDiastolic) && !String.IsNullOrEmpty(BloodPressureSystolic) &&
                    !String.IsNullOrEmpty(currentVisit.Vitals.BloodPressurePosition) &&
                    !String.IsNullOrEmpty(currentVisit.Vitals.BloodPressureSide)
                    || BloodPressureNotMeasured ? Color.Default : Color.Red;
            }
        }

        public IList<string> BloodPressurePositions
        {
            get { return SpaceToFirst(VitalsData.BloodPressurePositions); }
        }

        public int BloodPressurePositionsIndex
        {
            get { return bloodPressurePositionsIndex; }
            set
            {
                if (bloodPressurePositionsIndex != value)
                {
                    bloodPressurePositionsIndex = value;
                    // Stores the trimmed position text, or null for -1.
                    currentVisit.Vitals.BloodPressurePosition = (bloodPressurePositionsIndex == -1) ? null : BloodPressurePositions[bloodPressurePositionsIndex].Trim();
                    GalterenApplication.SaveIncompleteVisit();
                    OnPropertyChanged("BloodPressurePositionsIndex");
                }
            }
        }

        public IList<string> BloodPressureSides
        {
            get { return SpaceToFirst(VitalsData.BloodPressureSides); }
        }

        /// <summary>
        /// Copies the list and appends a space to its first entry, so {"Left","Right"} becomes
        /// {"Left ","Right"}. The VitalsData list is left unchanged, and positions still match it,
        /// which lets the constructor's IndexOf on the original lists line up with these indexes.
        /// An empty list throws at ret[0].
        /// </summary>
        IList<string> SpaceToFirst(IList<string> list)
        {
            var ret = new List<string>(list);
            ret[0] = ret[0] + " ";
            return ret;
        }

        public int BloodPressureSidesIndex
        {
            get { return bloodPressureSidesIndex; }
            set
            {
                if (BloodPressureSidesIndex != value)
                {
                    bloodPressureSidesIndex = value;
                    // Trim undoes the added space, so "Left " is stored as "Left".
                    currentVisit.Vitals.BloodPressureSide = (bloodPressureSidesIndex == -1) ? null : BloodPressureSides[bloodPressureSidesIndex].Trim();
                    GalterenApplication.SaveIncompleteVisit();
                    OnPropertyChanged("BloodPressureSidesIndex");
                }
            }
        }

        internal void BloodPressureSystolicUnfocused(object sender, EventArgs e)
        {
            // Systolic and diastolic are clamped separately against their own VitalsData ranges.
            BloodPressureSystolic = ConstrainInt(BloodPressureSystolic, VitalsData.MIN_BP_SYSTOLIC, VitalsData.MAX_BP_SYSTOLIC);
        }

        public string BloodPressureSystolic
        {
            get
            {
                if (currentVisit.Vitals.BloodPressureSystolic == null) { return ""; }
                return currentVisit.Vitals.BloodPressureSystolic.Value.ToString();
            }
            set
            {
                if (BloodPressureSystolic != value)
                {
                    int intVal;
                    if (String.IsNullOrWhiteSpace(value) || (!int.TryParse(value, out intVal)))
                    {
                        currentVisit.Vitals.BloodPressureSystolic = null;
                    }
                    else
                    {
                        currentVisit.Vitals.BloodPressureSystolic = intVal;
                    }
                    GalterenApplication.SaveIncompleteVisit();
                    OnPropertyChanged("BloodPressureSystolic");
                }
            }
        }

        internal void BloodPressureDiastolicUnfocused(object sender, EventArgs e)
        {
            // An out-of-range value such as "999" becomes the diastolic maximum, and unparsable
            // text becomes empty.
            BloodPressureDiastolic = ConstrainInt(BloodPressureDiastolic, VitalsData.MIN_BP_DIASTOLIC, VitalsData.MAX_BP_DIASTOLIC);
        }

        public string BloodPressureDiastolic
        {
            get
            {
                if (currentVisit.Vitals.BloodPressureDiastolic == null) { return ""; }
                return currentVisit.Vitals.BloodPressureDiastolic.Value.ToString();
            }
            set
            {
                if (BloodPressureDiastolic != value)
                {
                    int intVal;
                    if (String.IsNullOrWhiteSpace(value) || (!int.TryParse(value, out intVal)))
                    {
                        currentVisit.Vitals.BloodPressureDiastolic = null;
                    }
                    else
                    {
                        currentVisit.Vitals.BloodPressureDiastolic = intVal;
                    }
                    GalterenApplication.SaveIncompleteVisit();
                    OnPropertyChanged("BloodPressureDiastolic");
                }
            }
        }
        #endregion

        #region Weight

        public bool WeightNotMeasured
        {
            get { return currentVisit.Vitals.WeightNotMeasured; }
            set
            {
                if (WeightNotMeasured != value)
                {
                    currentVisit.Vitals.WeightNotMeasured = value;
                    if (WeightNotMeasured)
                    {
                        // Weight has no picker, so only the value is cleared.
                        WeightPounds = null;
                    }

									// Intentionally NOT in block above so that OnPropertyChanged after set to null
									GalterenApplication.SaveIncompleteVisit();
									OnPropertyChanged("WeightNotMeasured");
								}
            }
        }

        public Color WeightColor
        {
            get
            {
                // Weight needs only a value, or the not-measured flag, to show Default.
                return !String.IsNullOrEmpty(WeightPounds) ||
                        WeightNotMeasured ? Color.Default : Color.Red;
            }
        }
            
        public void WeightPoundsUnfocused(object sender, EventArgs e)
        {
            // Rounds nothing: decimal text such as "150.5" fails int parsing and clears the
            // weight.
            WeightPounds = ConstrainInt(WeightPounds, VitalsData.MIN_WEIGHT_POUNDS, VitalsData.MAX_WEIGHT_POUNDS);
        }

        public string WeightPounds
        {
            get
            {
                if (currentVisit.Vitals.WeightPounds == null) { return ""; }
                return currentVisit.Vitals.WeightPounds.Value.ToString();
            }
            set
            {
                if (WeightPounds != value)
                {
                    int intVal;
                    if (String.IsNullOrWhiteSpace(value) || (!int.TryParse(value, out intVal)))
                    {
                        currentVisit.Vitals.WeightPounds = null;
                    }
                    else
                    {
                        currentVisit.Vitals.WeightPounds = intVal;
                    }
                    GalterenApplication.SaveIncompleteVisit();
                    OnPropertyChanged("WeightPounds");
                }
            }
        }

        #endregion

        #region Comment
        public Color CommentColor
        {
            get
            {
                // Red only when all five sections are marked not measured and the comment is
                // blank, so a comment is required in that case.
                return TempNotMeasured && PulseNotMeasured && RespirationNotMeasured && BloodPressureNotMeasured &&
                        WeightNotMeasured && string.IsNullOrWhiteSpace(CommentText) ? 
                        Color.Red : Color.Default;
            }
        }

        public string CommentText
        {
            get { return currentVisit.Vitals.CommentText; }
            set
            {
                if (CommentText != value)
                {
                    // Stored as given, whitespace included, though whitespace alone still counts
                    // as blank for CommentColor.
                    currentVisit.Vitals.CommentText = value;
                    GalterenApplication.SaveIncompleteVisit();
                    OnPropertyChanged("CommentText");
                }
            }
        }
        #endregion

        public ICommand HelpCommand
        {
            get
            {
                // A new ExclusiveCommand is built on every read of the property.
                return new ExclusiveCommand(OnHelpClicked);
            }
        }

        /// <summary>
        /// For Sample Data and Testing
        /// </summary>
        public VitalsViewModel()
        {
            // Sample visit with fixed data. No page is set, no handlers are attached and every
            // picker index stays 0.
            currentVisit = new Visit()
            {
                Date = "06/20/2018",
                FromTime = "0900",
                ToTime = "1000",
                Options = new Dictionary<string, object>(),
                ClientName = "Jane Q Sample",
                OffCode = "0001",
                ClientNo = "A00137",
                AdmitNo = "01",
                ClientAddress = new Address(),
                ClientPhone1 = "5550100100",
                CarePlanComment = "Where does this comment go?  " +
                    "I am making a long statement here to seee what it looks like on the smartphone. hopefully this wraps and warps a and rsaprn " +
                    "so that I can tell if i like the way it looks. " +
                    "Where does this comment go?  " +
                    "I am making a long statement here to seee what it looks like on the smartphone. hopefully this wraps and warps a and rsaprn " +
                    "so that I can tell if i like the way it looks. " +
                    "Where does this comment go?  " +
                    "I am making a long statement here to seee what it looks like on the smartphone. hopefully this wraps and warps a and rsaprn " +
                    "so that I can tell if i like the way it looks. " +
                    "Where does this comment go?  " +
                    "I am making a long statement here to seee what it looks like on the smartphone. hopefully this wraps and warps a and rsaprn " +
                    "so that I can tell if i like the way it looks. " +
                    "Where does this comment go?  " +
                    "I am making a long statement here to seee what it looks like on the smartphone. hopefully this wraps and warps a and rsaprn " +
                    "so that I can tell if i like the way it looks. " +
                    "Where does this comment go?  " +
                    "I am making a long statement here to seee what it looks like on the smartphone. hopefully this wraps and warps a and rsaprn " +
                    "so that I can tell if i like the way it looks. " +
                    "Where does this comment go?  " +
                    "I am making a long statement here to seee what it looks like on the smartphone. hopefully this wraps and warps a and rsaprn " +
                    "so that I can tell if i like the way it looks.",
                IsSkilled = false,
                PayerName = "Medicaid IN",
                Tasks = new List<GalterenTask> {
                    new GalterenTask
					{
						Description = "Active ROM",
						Code = "002",
						IsDone = true,
						LeftNotDone = false
					},
					new GalterenTask
					{
						Description = "Assist with Dressing",
						Code = "003",
						IsDone = true,
						LeftNotDone = false
					},
					new GalterenTask
					{
						Description = "Change linen",
						Code = "022",
						IsDone = true,
						LeftNotDone = false
					},
					new GalterenTask
					{
						Description = "Clean bathroom",
						Code = "025",
						IsDone = false,
						LeftNotDone = true
					},
					new GalterenTask
					{
						Description = "Clean dishes",
						Code = "027",
						IsDone = true,
						LeftNotDone = false
					},
					new GalterenTask
					{
						Description = "Clean kitchen",
						Code = "026",
						IsDone = true,
						LeftNotDone = false
					},
					new GalterenTask
					{
						Description = "I need a task that is at least 60 characters long to see what it looks like",
						Code = "029",
						IsDone = true,
						LeftNotDone = false
					}
                }
            };

            currentVisit.Options.Add("TakeVitalsBool", true);

            currentVisit.ClientAddress.Addr1 = "100 Sample Street";
            currentVisit.ClientAddress.Addr2 = "";
            currentVisit.ClientAddress.City = "Springfield";
            currentVisit.ClientAddress.State = "FL";
            currentVisit.ClientAddress.Zip = "00000";
            currentVisit.ClientAddress.Lat = 28.079395;
            currentVisit.ClientAddress.Lon = -80.603258;

            // Writes straight into currentVisit.Vitals, which this constructor never assigns
            // itself.
            currentVisit.Vitals.TempDegrees = 98.6;
            currentVisit.Vitals.TempLocation = "PO";
            currentVisit.Vitals.PulseLocation = "Radial";
            currentVisit.Vitals.RespirationDifficulty = "Unlabored";
            currentVisit.Vitals.BloodPressurePosition = "Sitting";
            currentVisit.Vitals.BloodPressureSide = "Left";
        }

        public VitalsViewModel(VitalsPage page, Visit v)
        {
            // All properties depend on currentVisit, so it must be set before the index setters
            // below run.
            currentVisit = v;
            ViewPage = page;
            // Nullable ToString gives "" when there is no temperature, which matches the getter's
            // empty state.
            tempDegrees = v.Vitals.TempDegrees.ToString();
            // Each index setter runs against a field that starts at 0. A match at 0 writes
            // nothing; any other match writes the same trimmed text back, and a missing value (-1)
            // writes null. Either write saves the visit and raises an event.
            TempLocationsIndex = VitalsData.TempLocations.IndexOf(v.Vitals.TempLocation);
            PulseLocationsIndex = VitalsData.PulseLocations.IndexOf(v.Vitals.PulseLocation);
            RespirationDifficultiesIndex = VitalsData.RespirationDifficulties.IndexOf(v.Vitals.RespirationDifficulty);
            BloodPressurePositionsIndex = VitalsData.BloodPressurePositions.IndexOf(v.Vitals.BloodPressurePosition);
            BloodPressureSidesIndex = VitalsData.BloodPressureSides.IndexOf(v.Vitals.BloodPressureSide);

            // Handlers are attached only after initialization, so the events raised above update
            // no colors. From here on, every handler sees every property event.
            PropertyChanged += CommentColorHandler;
            PropertyChanged += ColorHandlerFactory("BloodPressure");
            PropertyChanged += ColorHandlerFactory("Temp");
            PropertyChanged += ColorHandlerFactory("Pulse");
            PropertyChanged += ColorHandlerFactory("Respiration");
            PropertyChanged += ColorHandlerFactory("Weight");
        }

        PropertyChangedEventHandler ColorHandlerFactory(string property)
        {
            // With "Pulse", a change to "PulseRate" or "PulseLocationsIndex" raises "PulseColor".
            // The EndsWith check keeps "PulseColor" from re-entering this handler and raising
            // itself forever.
            return (s,e) =>
            {
                // We never want to set the color of properties that are already the color properties.
                // Thus we exclude those cases where EndsWith(Color).
                // If we decide to mashup a property onto a color this check will need to be more sophisticated.
                if (e.PropertyName.StartsWith(property) && !(e.PropertyName.EndsWith("Color")))
                {
                    OnPropertyChanged(property + "Color");
                }
            };
        }

        private void CommentColorHandler(object sender, PropertyChangedEventArgs e)
        {
            // CommentColor depends on every NotMeasured flag and on the comment text, so any of
            // these changes refreshes it.
            if (e.PropertyName.EndsWith("NotMeasured") || e.PropertyName == "CommentText")
            {
                OnPropertyChanged("CommentColor");
            }
        }

        public async void OnBackButtonPressed()
        {
            // Saves first so that edits made just before leaving are stored before the page is
            // popped.
            GalterenApplication.SaveIncompleteVisit();
            await NavigationHelper.Pop();
        }

        async Task OnHelpClicked()
        {
            // Pushes a help page with the vitals help text.
            await NavigationHelper.Push(new HelpPage(HelpStrings.VitalsHelp, "VitalsHelp", "Help"));
        }
    }
}
