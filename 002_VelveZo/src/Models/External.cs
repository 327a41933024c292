using System.ComponentModel;

namespace VelveZo.Models
{
    /// <summary>
    /// An external member: a ProjectWise user list with its access on a folder ("Read" or
    /// "Read_Write") and whether it is to be added, removed or kept.
    /// </summary>
    public class External : INotifyPropertyChanged
    {
        private string _Access = "Read";
        private externStatus _status = externStatus.Current;

        public int memberID { get; set; }
        public int memberType { get; set; }
        public string memberName { get; set; } = "";
        public string displayName { get; set; } = "";
        public bool canEditAccess { get; set; }

        public string Access
        {
            get { return _Access; }
            set { _Access = value; OnPropertyChanged("Access"); }
        }

        public externStatus status
        {
            get { return _status; }
            set { _status = value; OnPropertyChanged("status"); }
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
