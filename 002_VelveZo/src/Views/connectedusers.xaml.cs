/*
 * Code-behind for a modal window that edits the view model's list of connected users: Add asks the
 * view model for a new entry, each row's delete button removes its own item, Apply sets
 * DialogResult true and calls applychanges, and Cancel closes with false.
 */
using System.Windows;

using VelveZo.Models;
using VelveZo.ViewModels;

namespace VelveZo.Views
{
    /// <summary>
    /// Interaction logic for connectedusers.xaml
    /// </summary>
    public partial class connectedUsers : Window
    {

        public connectedUsersViewModel _connectedUsersViewModel;

        public connectedUsers(MainWindowViewModel cur_mainWindowViewModel)
        {
            InitializeComponent();
             // Must run after InitializeComponent, which loads the resource dictionary holding
             // this keyed view model.
             _connectedUsersViewModel = (connectedUsersViewModel)this.Resources["connectedUsersViewModel"];
            this.DataContext = _connectedUsersViewModel;

            _connectedUsersViewModel.setMainWindowViewModel(cur_mainWindowViewModel);

        }


        private void BtnAdd_Click(object sender, RoutedEventArgs e)
        {

            _connectedUsersViewModel.AddnewUser();

        }


        private void BtncurDelete_Click(object sender, RoutedEventArgs e)
        {
            // In an item template each button's DataContext is its row's connectedUser, so
            // removing that object deletes the clicked row; the cast throws if the button sits
            // outside such a template.
            System.Windows.Controls.Button btncur = (System.Windows.Controls.Button)sender;
            _connectedUsersViewModel.connectedUsers.Remove((connectedUser)btncur.DataContext);

        }



        private void BtnApply_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult can be set only on a window opened with ShowDialog.
            DialogResult = true;

            _connectedUsersViewModel.applychanges();

            this.Close();

        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // applychanges is not called on this path, so this window applies no edits.
            DialogResult = false;
            this.Close();

        }


    }




}
