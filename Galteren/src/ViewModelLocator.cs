/*
 * Gives out one shared instance of each view model, built on first read and reused afterwards.
 */
using Galteren.ViewModel;

namespace Galteren
{
    public static class ViewModelLocator
    {
        private static VisitViewModel visitVM;
        private static VitalsViewModel vitalsVM;

        /// <summary>
        /// The field is returned when set, and the assignment only runs while it is null.
        /// </summary>
        public static VisitViewModel VisitViewModel => visitVM ?? (visitVM = new VisitViewModel());

        public static VitalsViewModel VitalsViewModel => vitalsVM ?? (vitalsVM = new VitalsViewModel());
    }
}
