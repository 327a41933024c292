using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using VelveZo.Models;

namespace VelveZo.ViewModels
{
    /// <summary>
    /// The Shared Access dialog of a survey or engineering folder: the external members with
    /// their access to the folder, and the member the folder is shared with. The dialog edits
    /// copies; CommitChanges writes them back to the folder.
    /// </summary>
    public class SharedAccessViewModel : INotifyPropertyChanged
    {
        private SurveyFolder folder;
        private External _selMember;

        public ObservableCollection<External> members { get; private set; } = new ObservableCollection<External>();

        public External selMember
        {
            get { return _selMember; }
            set { _selMember = value; OnPropertyChanged("selMember"); }
        }

        /// <summary>
        /// Lists the folder's member accesses, or the WorkSet's external members when the folder
        /// has none yet, and selects the member the folder is shared with.
        /// </summary>
        public void setMainWindowViewModel(MainWindowViewModel main, object selFolder)
        {
            folder = (SurveyFolder)selFolder;
            var source = folder.MembersAccess.Count > 0 ? folder.MembersAccess.ToList() : main.externalList.Where(x => x.status != externStatus.Remove).ToList();
            members = new ObservableCollection<External>(source.Select(x => new External
            {
                memberID = x.memberID,
                memberType = x.memberType,
                memberName = x.memberName,
                displayName = x.displayName,
                Access = x.Access,
                status = x.status,
                canEditAccess = x.canEditAccess
            }));
            OnPropertyChanged("members");
            selMember = folder.selMember == null ? null : members.FirstOrDefault(x => x.memberID == folder.selMember.memberID);
        }

        public void CommitChanges()
        {
            folder.MembersAccess = members;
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
