/*
 * Code-behind for a dialog window that takes its view model from the XAML resources, can link it
 * to the main window's view model, and on Create asks the view model to create a member, setting
 * DialogResult true only when that call reports success.
 */
using System.Windows;

using VelveZo.ViewModels;

namespace VelveZo.Views
{
    /// <summary>
    /// Interaction logic for CreateExternal.xaml
    /// </summary>
    public partial class CreateExternal : Window
    {

        public CreateExternalViewModel _CreateExternalViewModel;


        public CreateExternal()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which loads the resources; the cast throws if the
            // keyed resource is missing or has another type.
            _CreateExternalViewModel = (CreateExternalViewModel)this.Resources["CreateExternalViewModel"];
            this.DataContext = _CreateExternalViewModel;
            
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the view model is resolved before the main
        /// window's view model is handed to it.
        /// </summary>
        public CreateExternal(MainWindowViewModel cur_mainWindowViewModel) : this()
        {
            _CreateExternalViewModel.setMainWindowViewModel(cur_mainWindowViewModel);
        }

        private void BtnCreate_Click(object sender, RoutedEventArgs e)
        {

            bool isSuccessful = _CreateExternalViewModel.createMember();
            if (isSuccessful)
            {
                DialogResult = true;
            }
            // On failure the window closes without DialogResult set, so a ShowDialog caller gets
            // false.
            this.Close();

        }

    }

}
