/*
 * Shows a debug view of one Visit, exposing its analysis and string form as properties for data
 * binding.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Galteren.DataEntities;

namespace Galteren
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DebugVisitPage : ContentPage
    {
        public Visit Visit;
        public DebugVisitPage(Visit v)
        {
            InitializeComponent();
            this.Visit = v;
            // Visit is assigned first because bindings read these getters, which call into Visit,
            // once the page becomes its own context.
            this.BindingContext = this;
        }
        public string VisitAnalysis { get { return Visit.VisitAnalysis(); } }
        public string VisitToString { get { return Visit.ToString(); } }
    }
}
