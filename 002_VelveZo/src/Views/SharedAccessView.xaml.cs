/*
 * Code-behind for a modal window that takes its view model from the XAML resources, passes it the
 * main window's view model and the selected folder, and on OK commits the view model's changes
 * before closing.
 */
using System;
using System.Windows;

using VelveZo.Models;
using VelveZo.ViewModels;

namespace VelveZo.Views
{
    /// <summary>
    /// Interaction logic for SharedAccessView.xaml
    /// </summary>
    public partial class SharedAccessView : Window
    {

        public SharedAccessViewModel _SharedAcessViewModel;


        public SharedAccessView(MainWindowViewModel cur_mainWindowViewModel, Object selFolder)
        {
            InitializeComponent();
            // Resource lookup works only after InitializeComponent; the cast throws if the key is
            // missing or holds another type.
            _SharedAcessViewModel = (SharedAccessViewModel)this.Resources["SharedAccessViewModel"];
            this.DataContext = _SharedAcessViewModel;

            _SharedAcessViewModel.setMainWindowViewModel(cur_mainWindowViewModel, selFolder);

        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult requires the window to have been opened with ShowDialog.
            DialogResult = true;
            _SharedAcessViewModel.CommitChanges();

            this.Close();
        }

    }


}
