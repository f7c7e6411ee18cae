/*
 * Builds a diagnostics page that binds to itself and shows either a text summary or the scheduled
 * and unscheduled visit lists, never both at once. The summary reports stored file counts and
 * sizes, visit counts and network state, all read from GalterenApplication and FileHelper. Three
 * commands delete signature files, empty the in-progress visit, or wipe every file and the model;
 * each then calls ReloadDebugText so an open summary shows the new figures. Tapping a visit pushes
 * a DebugVisitPage for it.
 */
using Galteren.DataEntities;
using Galteren.DependencyFacades;
using Galteren.Model;
using Galteren.Utility;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Windows.Input;

namespace Galteren
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DebugPage : ContentPage
	{
        /// <summary>
        /// An empty string means the summary is hidden; ShowDebugInfo and ReloadDebugText both test
        /// for "".
        /// </summary>
        private string debugText = "";

        public DebugPage ()
		{
			InitializeComponent ();

            // Binding to the page itself lets the XAML reach DebugText, VisitsVisible, the visit
            // lists and the commands directly.
            BindingContext = this;
        }



        public string DebugText
        {
            get
            {
                return debugText;
            }
            set
            {
                debugText = value;
                // The notification makes the bound label redraw; setting "" hides the summary.
                OnPropertyChanged("DebugText");
            }
        }

        public async void OnVisitTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null) return;
            // The cast expects every item in the tapped list to be a Visit.
            await NavigationHelper.Push(new DebugVisitPage((Visit)e.Item));
        }

        public ICommand ClearSignatureFiles
        {
            get
            {
                // Each read of this property builds a new ExclusiveCommand instance.
                return new ExclusiveCommand(delegate ()
                {
                    GalterenApplication.ClearSignatureFiles();
                    ReloadDebugText();
                });
            }
        }

        public ICommand EmptyIncompleteVisit
        {
            get
            {
                return new ExclusiveCommand(delegate ()
                {
                    GalterenApplication.GlobalModel.EmptyIncompleteVisit();
                    ReloadDebugText();
                });
            }
        }

        public ICommand ClearAllFilesAndModel
        {
            get
            {
                return new ExclusiveCommand(delegate ()
                {
                    // Removes every file FileHelper lists, not only signature files.
                    foreach (string fileName in FileHelper.GetAllFileNames())
                    {
                        FileHelper.Delete(fileName);
                    }

                    GalterenApplication.GlobalModel.ClearModel();
                    GalterenApplication.GlobalModel.EmptyIncompleteVisit();
                    
                    ReloadDebugText();
                });
            }
        }

        /// <summary>
        /// Only rebuilds the summary if it is showing. It clears the text first because
        /// ShowDebugInfo treats non-empty text as a request to hide and would otherwise just blank
        /// it.
        /// </summary>
        private void ReloadDebugText()
        {
            if (this.DebugText != "")
            {
                this.DebugText = "";
                ShowDebugInfo.Execute(null);
            }
        }

        public List<Visit> ScheduledVisits
        {
            get
            {
                return GalterenApplication.GlobalModel.Scheduled.Visits;
            }
        }
        
        public List<Visit> UnscheduledVisits
        {
            get
            {
                return GalterenApplication.GlobalModel.Unscheduled.Visits;
            }
        }

        private bool visitsVisible = false;

        public bool VisitsVisible
        {
            get
            {
                return visitsVisible;
            }

            set
            {
                visitsVisible = value;
                OnPropertyChanged("VisitsVisible");
            }
        }

        public ICommand ShowVisits
        {
            get
            {
                return new ExclusiveCommand(delegate ()
                {
                    // Hides the summary so only the visit lists can be visible.
                    DebugText = "";

                    VisitsVisible = !VisitsVisible;
                });
            }
        }

        public ICommand ShowDebugInfo
        {
            get
            {
                return new ExclusiveCommand(delegate ()
                {
                    // Hides the visit lists so the summary is shown alone.
                    VisitsVisible = false;

                    // Works as a toggle: a second tap while text is shown clears it and stops.
                    if (DebugText != "")
                    {
                        DebugText = "";
                        return;
                    }

                    //number of files
                    string[] files = FileHelper.GetAllFileNames();
                    int totalSize = 0;
                    int numSignatures = 0;

                    foreach (string file in files)
                    {
                        // Size is the character count of each file's text, with a null load
                        // counted as 0, not a byte count.
                        totalSize += (FileIO.LoadText(file) ?? "").Length;
                        // Files starting with "sb" or "sp" count separately, so a signature saved
                        // as both counts twice.
                        if (file.StartsWith("sb") || file.StartsWith("sp")) numSignatures++;
                    }

                    string numFiles = "Number of files: " + files.Length;
                    string numSignaturesS = "\nNumber of files that are signature files (points/bytes both counted): " + numSignatures;
                    // Integer division truncates: 2047 characters shows as 1 KB, and anything
                    // under 1024 shows as 0 KB.
                    string totalSizeS = "\nTotal size of files: " + totalSize / 1024 + " KB";

                    string numCompleteVisits = "\nNumber of Complete Visits: " + GalterenApplication.GlobalModel.GetCompletedVisits().Count;
                    string numScheduledIncompleteVisits = "\nNumber of Scheduled Incomplete Visits: " + GalterenApplication.GlobalModel.Scheduled.IncompleteVisits().Count;
                    string hasIncompleteVisit = "\nIn-progress incomplete visit: " + GalterenApplication.GlobalModel.HasIncompleteVisit();

                    string networkAvailable = "\nNetwork Available: " + GalterenApplication.Device.IsNetworkAvailable();
                    string cellularAvailable = "\nData Available: " + GalterenApplication.Device.IsCellularDataEnabled();

                    // The extra newlines split the text into file, visit and network groups.
                    this.DebugText = numFiles
                                + numSignaturesS
                                + totalSizeS + "\n"
                                + numCompleteVisits
                                + numScheduledIncompleteVisits
                                + hasIncompleteVisit + "\n"
                                + networkAvailable
                                + cellularAvailable;

                });
            }
        }
	}
}
