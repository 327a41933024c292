using System.Collections.ObjectModel;
using VelveZo.Models;

namespace VelveZo.ViewModels
{
    /// <summary>
    /// The Connected Users dialog: a copy of the main view model's users, so Cancel discards the
    /// edits and Apply writes them back.
    /// </summary>
    public class connectedUsersViewModel
    {
        private MainWindowViewModel main;

        public ObservableCollection<connectedUser> connectedUsers { get; private set; } = new ObservableCollection<connectedUser>();

        public connectedRoles[] roles { get; } = { connectedRoles.ProjectManager, connectedRoles.Contributor };

        public void setMainWindowViewModel(MainWindowViewModel cur_mainWindowViewModel)
        {
            main = cur_mainWindowViewModel;
            foreach (connectedUser user in main.connectedUsers)
            {
                connectedUsers.Add(new connectedUser { email = user.email, role = user.role });
            }
        }

        public void AddnewUser()
        {
            connectedUsers.Add(new connectedUser { role = connectedRoles.Contributor });
        }

        public void applychanges()
        {
            main.connectedUsers = new ObservableCollection<connectedUser>(connectedUsers);
        }
    }
}
