/*
 * Binds the event list view to the main window's current page view model and, when that is an
 * event list page view model, gives it the MahApps dialog coordinator.
 */
using MahApps.Metro.Controls.Dialogs;
using System.Windows.Controls;

namespace ConferenceER_Reception.View
{
    /// <summary>
    /// Interaction logic for eventListPage.xaml
    /// </summary>
    public partial class EventListPage : UserControl
    {
        public EventListPage()
        {
            InitializeComponent();

            // Get viewModel
            var dataContext = (System.Windows.Application.Current.MainWindow as MainWindow).DataContext;
            if (dataContext is ViewModel.ApplicationViewModel)
            {
                var viewModel = dataContext as ViewModel.ApplicationViewModel;
                // Uses the current page's view model as this control's context, not the whole
                // application view model.
                DataContext = viewModel.CurrentPageViewModel;

                if (DataContext is ViewModel.EventListPageViewModel)
                {
                    var eventListPageViewModel = DataContext as ViewModel.EventListPageViewModel;
                    // Registering this control for that context lets the dialog coordinator find
                    // the window in which to show the view model's dialogs.
                    DialogParticipation.SetRegister(this, DataContext);
                    eventListPageViewModel.DialogCoordinator = DialogCoordinator.Instance;
                }
            }
        }
    }
}
