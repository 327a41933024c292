using System.ComponentModel;

namespace VelveZo.Models
{
    /// <summary>
    /// A user of a connected project. valid follows the email: it is true only for a well-formed
    /// address, and only valid users are added to the project.
    /// </summary>
    public class connectedUser : INotifyPropertyChanged
    {
        private string _email = "";
        private connectedRoles _role = connectedRoles.Contributor;

        public bool valid { get; private set; }

        public string email
        {
            get { return _email; }
            set
            {
                _email = value;
                valid = isWellFormed(value);
                OnPropertyChanged("email");
                OnPropertyChanged("valid");
            }
        }

        public connectedRoles role
        {
            get { return _role; }
            set { _role = value; OnPropertyChanged("role"); }
        }

        private static bool isWellFormed(string address)
        {
            try
            {
                return !string.IsNullOrWhiteSpace(address) && new System.Net.Mail.MailAddress(address).Address == address;
            }
            catch (System.FormatException)
            {
                return false;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
