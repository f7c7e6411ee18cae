/*
 * Code-behind for a page that creates an EmployeeViewModel, binds to it, and passes hardware
 * back-button presses to that view model.
 */
using Galteren.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galteren
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class EmployeePage : InactivitySensitiveContentPage
  {
    #region constructor

    public EmployeePage()
    {
      InitializeComponent();

      // The view model is handed this page instance and must exist before it becomes the binding
      // context.
      viewModel = new EmployeeViewModel(this);
      BindingContext = viewModel;
    }

    #endregion constructor

    #region methods

    protected override bool OnBackButtonPressed()
    {
      base.OnBackButtonPressed();
      viewModel.OnBackButtonPressed();
      // Returning true marks the press as handled, so Xamarin.Forms does not pop the page itself.
      return true;
    }

    #endregion methods

    #region private data memebers

    private Galteren.ViewModel.EmployeeViewModel viewModel;

    #endregion private data memebers
  }
}
