using System.Collections.ObjectModel;
using System.ComponentModel;

namespace VelveZo.Models
{
    /// <summary>
    /// A survey folder of a WorkSet, named prefix + main + suffix, for example "301" + "-Survey" +
    /// "_ACME". allowdelete marks a folder the user added, which the workers create; canChangeSuffix
    /// lets the user edit its suffix. selMember is the external member the folder is shared with.
    /// </summary>
    public class SurveyFolder : INotifyPropertyChanged
    {
        private string _folderprefix = "";
        private string _foldermain = "";
        private string _foldersuffix = "";
        private External _selMember;

        public int PWFolderID { get; set; } = -1;
        public bool allowdelete { get; set; }
        public bool canChangeSuffix { get; set; }
        public bool canEditAccess { get; set; }
        public ObservableCollection<External> MembersAccess { get; set; } = new ObservableCollection<External>();

        public string folderprefix
        {
            get { return _folderprefix; }
            set { _folderprefix = value; OnPropertyChanged("folderprefix"); OnPropertyChanged("folderName"); }
        }

        public string foldermain
        {
            get { return _foldermain; }
            set { _foldermain = value; OnPropertyChanged("foldermain"); OnPropertyChanged("folderName"); }
        }

        public string foldersuffix
        {
            get { return _foldersuffix; }
            set { _foldersuffix = value; OnPropertyChanged("foldersuffix"); OnPropertyChanged("folderName"); }
        }

        public string folderName
        {
            get { return folderprefix + foldermain + foldersuffix; }
        }

        public External selMember
        {
            get { return _selMember; }
            set { _selMember = value; OnPropertyChanged("selMember"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
